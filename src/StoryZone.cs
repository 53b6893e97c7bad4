/*
 * Holds the story event that StoryTrigger on the same GameObject sends when the player enters.
 */
using UnityEngine;

public class StoryZone : MonoBehaviour
{
    [Header("Player Dialogue")]
    public StoryEvent storyEvent;
}
