/*
 * Keeps the IDs of discovered craft recipes in a serialized list on an asset. A null recipe or
 * empty ID is rejected everywhere, and AddRecipe also refuses IDs already present, returning
 * whether it added one.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "CraftJournal", menuName = "Craft/Craft_Journal")]
public class Craft_Journal : ScriptableObject
{
    [SerializeField] private List<string> discoveredRecipeIDs = new List<string>();

    public bool IsDiscovered(CraftRecipe recipe)
    {
        if (recipe == null || string.IsNullOrEmpty(recipe.RecipeID))
        {
            return false;
        }

        return discoveredRecipeIDs.Contains(recipe.RecipeID);
    }

    public bool AddRecipe(CraftRecipe recipe)
    {
        if (recipe == null || string.IsNullOrEmpty(recipe.RecipeID))
        {
            return false;
        }

        if (IsDiscovered(recipe))
        {
            return false;
        }
        
        discoveredRecipeIDs.Add(recipe.RecipeID);
        return true;
    }

    public List<string> GetAllDiscovered()
    {
        // Returns a copy, so callers changing it leave the journal untouched.
        return new List<string>(discoveredRecipeIDs);
    }

    public void ClearJournal()
    {
        discoveredRecipeIDs.Clear();
    }
}
