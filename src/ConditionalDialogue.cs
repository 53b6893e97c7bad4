/*
 * Looks up condition lines and story lines by key in serialized arrays, and picks a condition
 * line's text at random without repeating the previous pick.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ConditionalDialogue", menuName = "GUI/ConditionalDialogue")]
public class ConditionalDialogue : ScriptableObject
{
    public DialogueConditionLine[] lines;
    public StoryDialogueLine[] storyLines;

    public DialogueConditionLine GetLine(DialogueCondition condition)
    {
        // The first match in array order wins; null means the condition has no line.
        foreach (var line in lines)
        {
            if (line.condition == condition)
            {
                return line;
            }
        }
        return null;
    }

    public StoryDialogueLine GetStoryLine(StoryEvent storyEvent)
    {
        foreach (var line in storyLines)
        {
            if (line.storyEvent == storyEvent)
            {
                return line;
            }
        }
        return null;
    }
}

[System.Serializable]
public class DialogueConditionLine
{
    public DialogueCondition condition;

    [TextArea(2,5)]
    public string[] text;
    /// <summary>
    /// -1 matches no index, so the first pick is unrestricted.
    /// </summary>
    [HideInInspector]
    public int lastIndex = -1;
    public string GetRandomText()
    {
        if (text.Length == 0) return "";

        int randomIndex;

        do
        {
            // The int overload of Random.Range excludes its upper bound. With three texts and
            // lastIndex 1 it redraws until it gets 0 or 2, while a single text is returned every
            // time.
            randomIndex = Random.Range(0, text.Length);
        }
        while (text.Length > 1 && randomIndex == lastIndex);

        lastIndex = randomIndex;
        return text[randomIndex];
    }

    [Header("Emotion")]
    public DialogueEmotion emotion;

    public float delayBeforeNext = 2f;

    [Header("Cooldown")]
    public float coolDown = 60f;
}
