/*
 * Counts the colliders inside this trigger and forwards every enter and exit to the registered
 * callbacks in the order they were added. The triggered flag is derived from that count once per
 * Update.
 */
using System.Collections.Generic;
using UnityEngine;

public class InTriggerDetection : MonoBehaviour
{
    public delegate void ExecuteOnTriggerEnter(Collider other);
    public List<ExecuteOnTriggerEnter> executeOnTriggerEnter = new();
    public delegate void ExecuteOnTriggerExit(Collider other);
    public List<ExecuteOnTriggerExit> executeOnTriggerExit = new();

    public bool triggered;

    /// <summary>
    /// Enters minus exits over all colliders, with no tag filtering.
    /// </summary>
    private int count;

    private void Update()
    {
        // Updated only here, so triggered can lag a physics event until the next Update.
        triggered = count > 0;
    }

    private void OnTriggerEnter(Collider other)
    {
        count++;
        // Each callback receives every collider; callers such as Chalet do their own filtering.
        foreach (ExecuteOnTriggerEnter executeOnTrigger in executeOnTriggerEnter)
        {
            executeOnTrigger(other);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        count--;
        foreach (ExecuteOnTriggerExit executeOnTrigger in executeOnTriggerExit)
        {
            executeOnTrigger(other);
        }
    }
}
