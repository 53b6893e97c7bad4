/*
 * Builds a paged recipe book from every recipe in allRecipes that the journal marks as discovered,
 * with one hidden page per recipe in list order, and shows one page at a time. RefreshBook
 * destroys all old pages before rebuilding and returns to the first page. NextPage and
 * PreviousPage step through the pages without wrapping.
 */
using System.Collections.Generic;
using UnityEngine;

public class RecipeCraftBook : MonoBehaviour
{
    [Header("Journal Data")]
    [SerializeField] private Craft_Journal craftJournal;

    [Header("UI")]
    [SerializeField] private Transform contentParent;
    [SerializeField] private GameObject journalPagePrefab;

    [Header("Toutes les recettes du jeu")]
    [SerializeField] private List<CraftRecipe> allRecipes = new List<CraftRecipe>();

    private readonly List<GameObject> instantiatedPages = new List<GameObject>();
    private int currentPageIndex;

    void Start()
    {
        RefreshBook();
    }

    public void RefreshBook()
    {
        if (craftJournal == null)
        {
            Debug.LogWarning("[RecipeCraftBook] Craft_Journal non assigné.");
            return;
        }

        if (contentParent == null)
        {
            Debug.LogWarning("[RecipeCraftBook] contentParent non assigné.");
            return;
        }

        if (journalPagePrefab == null)
        {
            Debug.LogWarning("[RecipeCraftBook] journalPagePrefab non assigné.");
            return;
        }

        // Runs only after all three references are checked, so a missing one leaves the old pages
        // in place.
        ClearPages();

        foreach (CraftRecipe recipe in allRecipes)
        {
            if (recipe == null) continue;
            if (!craftJournal.IsDiscovered(recipe)) continue;

            CreatePage(recipe);
        }

        currentPageIndex = 0;
        ShowCurrentPage();
    }

    private void ClearPages()
    {
        // Destroy is deferred to the end of the frame, so old pages linger as children until then
        // but are already gone from the list that paging uses. Every child of contentParent is
        // removed, not only the pages made here.
        instantiatedPages.Clear();

        for (int i = contentParent.childCount - 1; i >= 0; i--)
        {
            Destroy(contentParent.GetChild(i).gameObject);
        }
    }

    private void CreatePage(CraftRecipe recipe)
    {
        GameObject pageObj = Instantiate(journalPagePrefab, contentParent);
        pageObj.name = "Page_" + recipe.displayName;

        JournalPageUI pageUI = pageObj.GetComponent<JournalPageUI>();
        if (pageUI == null)
        {
            Debug.LogWarning("[RecipeCraftBook] Le prefab de page ne contient pas de JournalPageUI.");
            // A page without JournalPageUI is destroyed and never listed, so it cannot be paged
            // to.
            Destroy(pageObj);
            return;
        }

        pageUI.Setup(recipe);
        pageObj.SetActive(false);

        instantiatedPages.Add(pageObj);
    }

    private void ShowCurrentPage()
    {
        if (instantiatedPages.Count == 0)
            return;

        if (currentPageIndex < 0)
            currentPageIndex = 0;

        // Clamps the index into range, so with 3 pages an index of 5 shows the third page.
        if (currentPageIndex >= instantiatedPages.Count)
            currentPageIndex = instantiatedPages.Count - 1;

        for (int i = 0; i < instantiatedPages.Count; i++)
        {
            instantiatedPages[i].SetActive(i == currentPageIndex);
        }
    }

    public void NextPage()
    {
        if (instantiatedPages.Count == 0)
            return;

        // There is no wraparound: on the last page NextPage does nothing.
        if (currentPageIndex < instantiatedPages.Count - 1)
        {
            currentPageIndex++;
            ShowCurrentPage();
        }
    }

    public void PreviousPage()
    {
        if (instantiatedPages.Count == 0)
            return;

        if (currentPageIndex > 0)
        {
            currentPageIndex--;
            ShowCurrentPage();
        }
    }
}
