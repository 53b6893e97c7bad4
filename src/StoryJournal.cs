/*
 * Asset holding the list of discovered story events, with lookup, add, copy-out and clear
 * operations.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(
    fileName = "StoryJournal",
    menuName = "Story/StoryJournal")]
public class StoryJournal : ScriptableObject
{
    [SerializeField]
    private List<StoryEvent> discoveredStoryEvents =
        new List<StoryEvent>();

    public bool IsDiscovered(StoryEvent storyEvent)
    {
        return discoveredStoryEvents.Contains(storyEvent);
    }

    public bool AddStoryEvent(StoryEvent storyEvent)
    {
        // Returns true only for a new event; None and repeats are refused, so adds made here never
        // create duplicates.
        if (storyEvent == StoryEvent.None)
        {
            return false;
        }

        if (IsDiscovered(storyEvent))
        {
            return false;
        }

        discoveredStoryEvents.Add(storyEvent);
        return true;
    }

    public List<StoryEvent> GetAllDiscovered()
    {
        // Returns a copy, so callers can change it without touching the journal.
        return new List<StoryEvent>(
            discoveredStoryEvents
        );
    }

    public void ClearJournal()
    {
        discoveredStoryEvents.Clear();
    }
}
