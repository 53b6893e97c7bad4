/*
 * Raises GameManager's closeToPlane flag while a Player-tagged collider is inside this trigger,
 * and clears it when that collider leaves.
 */
using UnityEngine;

public class DetectionPlane : MonoBehaviour
{
    void OnTriggerEnter(Collider other)
    {
      if (other.CompareTag("Player"))
      {
         GameManager.instance.closeToPlane = true; 
      } 
    }

    void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Player"))
        { 
           GameManager.instance.closeToPlane = false;
        }
    }
}
