/*
 * Builds one hidden page per recipe in the database that the journal marks as discovered, then
 * shows one page at a time. RefreshBook rebuilds everything: it destroys all children of
 * contentParent and creates the pages in database order. NextPage and PreviousPage move within
 * bounds, and currentPage carries over between refreshes and is clamped to the new page count.
 */
using System.Collections.Generic;
using UnityEngine;

public class CookingRecipeBook : MonoBehaviour
{
    [Header("Journal")]
    [SerializeField] private CookingJournal cookingJournal;

    [Header("Database")]
    [SerializeField] private CookingDatabaseSO database;

    [Header("UI")]
    [SerializeField] private Transform contentParent;
    [SerializeField] private GameObject pagePrefab;

    private readonly List<GameObject> pages = new();
    /// <summary>
    /// Kept across refreshes, so the book stays near the same position after new recipes are added.
    /// </summary>
    private int currentPage = 0;

    private void Start()
    {
        RefreshBook();
    }

    public void RefreshBook()
    {
        Debug.Log("=== REFRESH COOKING BOOK ===");

        ClearPages();

        foreach (RecipeSO recipe in database.recipes)
        {
            if (recipe == null) continue;

            bool discovered = cookingJournal.IsDiscovered(recipe);

            Debug.Log(recipe.recipeName + " discovered = " + discovered);

            if (discovered)
            {
                CreatePage(recipe);
            }
        }

        ShowCurrentPage();
    }

    private void CreatePage(RecipeSO recipe)
    {
        GameObject page = Instantiate(pagePrefab, contentParent);

        CookingPageUI pageUI = page.GetComponent<CookingPageUI>();
        if (pageUI != null)
        {
            pageUI.Setup(recipe);
        }

        // Pages start hidden; ShowCurrentPage activates exactly one of them.
        page.SetActive(false);
        pages.Add(page);
    }

    private void ShowCurrentPage()
    {
        // With no discovered recipes, nothing is shown and currentPage is left as it was.
        if (pages.Count == 0) return;

        // Example: if currentPage was 4 and the refresh produced 3 pages, the book shows page
        // index 2.
        currentPage = Mathf.Clamp(currentPage, 0, pages.Count - 1);

        for (int i = 0; i < pages.Count; i++)
        {
            pages[i].SetActive(i == currentPage);
        }
    }

    public void NextPage()
    {
        if (currentPage < pages.Count - 1)
        {
            currentPage++;
            ShowCurrentPage();
        }
    }

    public void PreviousPage()
    {
        if (currentPage > 0)
        {
            currentPage--;
            ShowCurrentPage();
        }
    }

    private void ClearPages()
    {
        pages.Clear();

        // Every child of contentParent is destroyed, not only the pages in the list, and the loop
        // runs in reverse so the remaining indices stay valid.
        for (int i = contentParent.childCount - 1; i >= 0; i--)
        {
            Destroy(contentParent.GetChild(i).gameObject);
        }
    }
}
