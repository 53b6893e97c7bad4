/*
 * Keeps GameManager.instance.inChalet in step with whether an object tagged "Player" is inside the
 * linked trigger, by registering enter and exit callbacks on an InTriggerDetection in Start.
 */
using System.Collections.Generic;
using UnityEngine;

public class Chalet : MonoBehaviour
{
    /// <summary>
    /// Reads the center transform's position on every access, so it follows that object if it
    /// moves.
    /// </summary>
    public Vector3 Center { get => center.position; }
    [SerializeField] private Transform center;

    [SerializeField] private InTriggerDetection detection;

    public List<BoxCollider> snowColliders;

    private void Start()
    {
        // The detection calls these for every collider, so DetectionEnter and DetectionExit filter
        // by tag.
        detection.executeOnTriggerEnter.Add((collider) => { DetectionEnter(collider); });
        detection.executeOnTriggerExit.Add((collider) => { DetectionExit(collider); });
    }

    private void DetectionEnter(Collider other)
    {
        if(other.CompareTag("Player"))
        {
            GameManager.instance.inChalet = true;
        }
    }

    private void DetectionExit(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            GameManager.instance.inChalet = false;
        }
    }
}
