/*
 * One story entry, matched by storyEvent. It plays only when storyOrder equals the manager's next
 * order, and GetOrderedTexts returns the text array itself.
 */
using UnityEngine;

[System.Serializable]
public class StoryDialogueLine
{
    public StoryEvent storyEvent;
    [Header("Story Order")]
    public int storyOrder;
    [TextArea(2,5)]
    public string[] text;

    [HideInInspector]
    public bool hasPlayed = false;

    public DialogueEmotion emotion;
    public string[] GetOrderedTexts()
    {
        return text;
    }
}
