/*
 * When a Player-tagged collider enters, sends the sibling StoryZone's event and the assigned
 * dialogue to DynamicDialogueManager. A missing zone or asset, or an event of None, logs and
 * stops. It fires on every entry.
 */
using UnityEngine;

public class StoryTrigger : MonoBehaviour
{
    [Header("Story Dialogue")]
    public ConditionalDialogue storyDialogueAsset;

    private StoryZone zone;

    void Awake()
    {
        // Read from this same GameObject, once.
        zone = GetComponent<StoryZone>();
    }

    void OnTriggerEnter(Collider other)
    {
        if (!other.CompareTag("Player")) return;

        if (zone == null)
        {
            Debug.LogError("StoryZone manquant sur ce GameObject.");
            return;
        }

        if (storyDialogueAsset == null)
        {
            Debug.LogError("StoryDialogueAsset n'est pas assigné dans StoryTrigger.");
            return;
        }

        if (zone.storyEvent == StoryEvent.None)
        {
            Debug.LogWarning("StoryEvent est sur None.");
            return;
        }

        DynamicDialogueManager.Instance.ShowStoryDialogue(storyDialogueAsset, zone.storyEvent);
    }
}
