/*
 * Tracks how many colliders with an ICanInterract component are inside this trigger and sets
 * interraction while at least one remains.
 */
using UnityEngine;

public class InterractableDetection : MonoBehaviour
{
    public bool interraction;

    [SerializeField]private int count;
	// Use this for initialization
	void Start () {
        interraction = false;
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    private void OnTriggerEnter(Collider other)
    {
        if (other.GetComponent<ICanInterract>() != null)
        {
            count += 1;
            // A counter instead of a plain flag, so one of two bodies leaving does not clear
            // interraction while the other is still inside.
            interraction = count > 0;
        }
    }
    private void OnTriggerExit(Collider other)
    {
        if (other.GetComponent<ICanInterract>() != null)
        {
            count -= 1;
            interraction = count > 0;
        }
    }

}
