/*
 * Fills one story page: the event name becomes the title, and the line's ordered texts are joined
 * with a blank line between each.
 */
using TMPro;
using UnityEngine;

public class StoryPageUI : MonoBehaviour
{
    [SerializeField] private TMP_Text titleText;
    [SerializeField] private TMP_Text contentText;

    public void Setup(StoryDialogueLine storyLine)
    {
        if (storyLine == null)
        {
            return;
        }

        titleText.text = storyLine.storyEvent.ToString();

        contentText.text = string.Join(
            "\n\n",
            storyLine.GetOrderedTexts()
        );
    }
}
