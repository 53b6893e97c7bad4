/*
 * At start, shows on the page UI the recipe whose RecipeID equals the first discovered ID in the
 * journal; nothing happens when the journal is empty or no recipe in allRecipes matches.
 */
using UnityEngine;
using System.Collections.Generic;

public class CraftJournalUIManager : MonoBehaviour
{
    public Craft_Journal journal;
    public List<CraftRecipe> allRecipes;
    public JournalPageUI pageUI;

    void Start()
    {
        ShowFirstDiscoveredRecipe();
    }

    void ShowFirstDiscoveredRecipe()
    {
        List<string> discoveredIDs = journal.GetAllDiscovered();

        if (discoveredIDs.Count == 0) return;

        string firstID = discoveredIDs[0];

        foreach (CraftRecipe recipe in allRecipes)
        {
            if (recipe.RecipeID == firstID)
            {
                pageUI.Setup(recipe);
                break;
            }
        }
    }
}
