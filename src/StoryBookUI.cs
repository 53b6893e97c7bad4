/*
 * Builds a page-by-page story book from the dialogue source's story lines, keeping only those
 * whose event the journal marks as discovered. RefreshBook rebuilds all pages from scratch, one
 * inactive page per line in source order, then opens on the last page. NextPage and PreviousPage
 * step through the list, and ShowCurrentPage keeps exactly one page active.
 */
using System.Collections.Generic;
using UnityEngine;

public class StoryBookUI : MonoBehaviour
{
    [Header("Journal Data")]
    [SerializeField] private StoryJournal storyJournal;

    [Header("Dialogue Source")]
    [SerializeField] private ConditionalDialogue storyDialogueSource;

    [Header("UI")]
    [SerializeField] private Transform contentParent;
    [SerializeField] private GameObject storyPagePrefab;

    private readonly List<GameObject>
        instantiatedPages = new List<GameObject>();

    private int currentPageIndex;

    private void Start()
    {
        RefreshBook();
    }

    public void RefreshBook()
    {
        // Any missing reference logs a warning and stops before ClearPages, so pages from an
        // earlier build stay as they were.
        if (storyJournal == null)
        {
            Debug.LogWarning(
                "[StoryBookUI] StoryJournal non assigné.");
            return;
        }

        if (storyDialogueSource == null)
        {
            Debug.LogWarning(
                "[StoryBookUI] storyDialogueSource non assigné.");
            return;
        }

        if (contentParent == null)
        {
            Debug.LogWarning(
                "[StoryBookUI] contentParent non assigné.");
            return;
        }

        if (storyPagePrefab == null)
        {
            Debug.LogWarning(
                "[StoryBookUI] storyPagePrefab non assigné.");
            return;
        }

        ClearPages();

        foreach (StoryDialogueLine storyLine
                 in storyDialogueSource.storyLines)
        {
            if (storyLine == null)
            {
                continue;
            }

            if (!storyJournal.IsDiscovered(
                    storyLine.storyEvent))
            {
                continue;
            }

            CreatePage(storyLine);
        }

        // Opens on the newest discovered page: three pages give index 2. Zero pages give 0, which
        // ShowCurrentPage then ignores.
        currentPageIndex =
            Mathf.Max(0, instantiatedPages.Count - 1);

        ShowCurrentPage();
    }

    private void ClearPages()
    {
        // Every child of contentParent is destroyed, not only the tracked pages. Destroy takes
        // effect at the end of the frame, so old pages still count as children while new ones are
        // instantiated in the same call.
        instantiatedPages.Clear();

        for (int i = contentParent.childCount - 1;
             i >= 0;
             i--)
        {
            Destroy(
                contentParent.GetChild(i).gameObject);
        }
    }

    private void CreatePage(StoryDialogueLine storyLine)
    {
        GameObject newPage =
            Instantiate(
                storyPagePrefab,
                contentParent
            );

        newPage.name =
            "StoryPage_" +
            storyLine.storyEvent.ToString();

        StoryPageUI storyPageUI =
            newPage.GetComponent<StoryPageUI>();

        // A prefab without StoryPageUI yields no page: the instance is destroyed and never added,
        // so that story line is skipped.
        if (storyPageUI == null)
        {
            Debug.LogWarning(
                "[StoryBookUI] Le prefab ne contient pas StoryPageUI."
            );

            Destroy(newPage);
            return;
        }

        storyPageUI.Setup(storyLine);

        newPage.SetActive(false);

        instantiatedPages.Add(newPage);
    }

    private void ShowCurrentPage()
    {
        if (instantiatedPages.Count == 0)
        {
            return;
        }

        // Clamps the index into the list range before activating pages; for example, index 5 with
        // three pages becomes 2.
        if (currentPageIndex < 0)
        {
            currentPageIndex = 0;
        }

        if (currentPageIndex >=
            instantiatedPages.Count)
        {
            currentPageIndex =
                instantiatedPages.Count - 1;
        }

        for (int i = 0;
             i < instantiatedPages.Count;
             i++)
        {
            instantiatedPages[i].SetActive(
                i == currentPageIndex);
        }
    }

    public void NextPage()
    {
        if (instantiatedPages.Count == 0)
        {
            return;
        }

        // Stops at the last page instead of wrapping; PreviousPage likewise stops at the first.
        if (currentPageIndex <
            instantiatedPages.Count - 1)
        {
            currentPageIndex++;
            ShowCurrentPage();
        }
    }

    public void PreviousPage()
    {
        if (instantiatedPages.Count == 0)
        {
            return;
        }

        if (currentPageIndex > 0)
        {
            currentPageIndex--;
            ShowCurrentPage();
        }
    }
}
