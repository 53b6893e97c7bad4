/*
 * Stores discovered recipes by their RecipeID in a serialized list and refuses duplicates.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "CraftJournal", menuName = "Craft/CraftJournal")]
public class CraftJournal : ScriptableObject
{
    [SerializeField]
    private List<string> discoveredRecipeIDs = new List<string>();

    public bool IsDiscovered(CraftRecipe recipe)
    {
        return discoveredRecipeIDs.Contains(recipe.RecipeID);
    }

    public bool AddRecipe(CraftRecipe recipe)
    {
        // Returns false and changes nothing when the ID is already stored.
        if (IsDiscovered(recipe)) return false;

        discoveredRecipeIDs.Add(recipe.RecipeID);
        return true;
    }

    public List<string> GetAllDiscovered()
    {
        // Returns the stored list itself, not a copy.
        return discoveredRecipeIDs;
    }
}
