/*
 * Switches listed GameObjects on or off as this component's own enabled state changes. OnEnable
 * deactivates one list and then activates another, and OnDisable does the same with a second pair
 * of lists. The lists are independent, so one object may appear in several of them.
 */
using System.Collections.Generic;
using UnityEngine;

public class DisableObjectOnStart : MonoBehaviour
{
    [Header("On Enable")]
    [SerializeField] private List<GameObject> objectsToInactiveOnStart;
    [SerializeField] private List<GameObject> objectsToActiveOnStart;

    [Header("On Disable")]
    [SerializeField] private List<GameObject> objectsToInactiveOnEnd;
    [SerializeField] private List<GameObject> objectsToActiveOnEnd;

    void OnEnable()
    {
        foreach(GameObject g in objectsToInactiveOnStart)
        {
            g.SetActive(false);
        }

        // Activation runs after deactivation, so an object listed in both start lists ends up
        // active.
        foreach(GameObject g in objectsToActiveOnStart)
        {
            g.SetActive(true);
        }
    }

    void OnDisable()
    {
        foreach (GameObject g in objectsToInactiveOnEnd)
        {
            g.SetActive(false);
        }

        // As on enable, activation comes last, so an object in both end lists ends up active.
        foreach (GameObject g in objectsToActiveOnEnd)
        {
            g.SetActive(true);
        }
    }
}
