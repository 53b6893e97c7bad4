/*
 * Records the RecipeID strings of discovered recipes in a serialized list on an asset. Lookup and
 * adding both go by ID, so two RecipeSO assets sharing an ID count as the same recipe, and
 * AddRecipe returns false for null or already known recipes.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "CookingJournal", menuName = "Cooking/CookingJournal")]
public class CookingJournal : ScriptableObject
{
    [SerializeField] private List<string> discoveredRecipes = new();

    public bool IsDiscovered(RecipeSO recipe)
    {
        if (recipe == null) return false;
        return discoveredRecipes.Contains(recipe.RecipeID);
    }

    public bool AddRecipe(RecipeSO recipe)
    {
        if (recipe == null) return false;
        if (IsDiscovered(recipe)) return false;

        discoveredRecipes.Add(recipe.RecipeID);
        Debug.Log("[CookingJournal] Nouvelle recette : " + recipe.recipeName);
        return true;
    }

    /// <summary>
    /// Returns a new list, so callers can change it without altering the journal.
    /// </summary>
    public List<string> GetAllRecipes() => new(discoveredRecipes);
}
