/*
 * Queues condition dialogues by priority and hands them one at a time to
 * DynamicDialogueManager.Instance, which plays them. EnqueueDialogue refuses conditions already
 * waiting or playing, conditions without a line, and those still inside their cooldown. It then
 * starts the ProcessQueue coroutine if none is running. The coroutine clears a condition from the
 * active set only after its dialogue finishes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DialogueQueue : MonoBehaviour
{
    private class QueuedDialogue
    {
        public ConditionalDialogue dialogue;
        public DialogueCondition condition;
        public int priority;
    }

    private List<QueuedDialogue> dialogueList = new List<QueuedDialogue>();
    private Dictionary<DialogueCondition, float> lastPlayedTime = new Dictionary<DialogueCondition, float>();
    private bool isProcessing = false;
    private HashSet<DialogueCondition> activeConditions = new HashSet<DialogueCondition>();
    public void EnqueueDialogue(ConditionalDialogue _dialogue, DialogueCondition _condition, int _priority = 0)
    {
        if (activeConditions.Contains(_condition))
            return;

        var line = _dialogue.GetLine(_condition);
        if (line == null)
            return;

        if (lastPlayedTime.ContainsKey(_condition))
        {
            if (Time.time - lastPlayedTime[_condition] < line.coolDown)
                return;
        }

        // The cooldown runs from the time of queuing, not of playing: with coolDown 60 and a call
        // at 10 s, the condition is refused until 70 s.
        lastPlayedTime[_condition] = Time.time;
        activeConditions.Add(_condition);

        dialogueList.Add(new QueuedDialogue
        {
            dialogue = _dialogue,
            condition = _condition,
            priority = _priority
        });
        // Highest priority comes first; List.Sort is not stable, so entries with equal priority
        // keep no guaranteed order.
        dialogueList.Sort((a, b) => b.priority.CompareTo(a.priority));
        if (!isProcessing)
        {
            StartCoroutine(ProcessQueue());
        }
    }

    private IEnumerator ProcessQueue()
    {
        isProcessing = true;

        while (dialogueList.Count > 0)
        {
            // ShowDialogue drops a line while another (a story line) plays, so the queue waits
            // before it takes the head entry: a line queued meanwhile still goes by its priority.
            while (DynamicDialogueManager.Instance.IsDialoguePlaying())
            {
                yield return null;
            }
            QueuedDialogue current = dialogueList[0];

            dialogueList.RemoveAt(0);

            DynamicDialogueManager.Instance.ShowDialogue(current.dialogue, current.condition);
            // ShowDialogue sets the playing flag before it returns, so this loop holds until that
            // dialogue's coroutine clears it.
            while (DynamicDialogueManager.Instance.IsDialoguePlaying())
            {
                yield return null;
            }
            activeConditions.Remove(current.condition);
        }

        isProcessing = false;
    }
}
