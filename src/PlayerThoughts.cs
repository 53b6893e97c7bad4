/*
 * Forwards status events as thoughts to the dialogue queue, with 3 for thirst, 2 for hunger and 1
 * for a found item.
 */
using UnityEngine;

public class PlayerThoughts : MonoBehaviour
{
    public ConditionalDialogue thoughtsDialogue;
    public DialogueQueue dialogueQueue;
    public void OnThristy()
    {
        dialogueQueue.EnqueueDialogue(thoughtsDialogue, DialogueCondition.Thirsty, 3);
    }
    public void OnHunger()
    {
        dialogueQueue.EnqueueDialogue(thoughtsDialogue, DialogueCondition.Hungry, 2);
    }

    public void OnFoundItem()
    {
        dialogueQueue.EnqueueDialogue(thoughtsDialogue, DialogueCondition.FoundItem, 1);
    }
}
