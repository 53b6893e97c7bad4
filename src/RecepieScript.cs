/*
 * Singleton that turns a list of ingredients into a cooked item. It takes the first database
 * recipe whose entries match the input as a multiset of items and records it in the cooking
 * journal. If no recipe matches, it returns the item with key "suspiciousstew".
 */
using System.Collections.Generic;
using UnityEngine;

public class RecepieScript : MonoBehaviour
{
    [Header("Database")]
    public CookingDatabaseSO database;

    [Header("Journal")]
    [SerializeField] private CookingJournal cookingJournal;

    List<ItemData> currentIngredients = new List<ItemData>();

    public static RecepieScript Instance { get; private set; }

    void Awake()
    {
        // Singleton + DontDestroyOnLoad
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public ItemData Cook(List<ItemData> _ingredients)
    {
        // The field now refers to the caller's list itself, so the Clear calls below also empty
        // the list that was passed in.
        currentIngredients = _ingredients;
        RecipeSO recipe = FindMatchingRecipe();

        if (recipe != null)
        {
            Debug.Log("[Cooking] Recette trouvée : " + recipe.recipeName);

            if (cookingJournal != null)
            {
                bool added = cookingJournal.AddRecipe(recipe);
                Debug.Log("[Cooking] Ajout au journal : " + added);
            }
            else
            {
                Debug.LogWarning("[Cooking] CookingJournal non assigné.");
            }

            currentIngredients.Clear();
            return recipe.result;
        }

        Debug.Log("[Cooking] Aucune recette trouvée.");
        currentIngredients.Clear();
        return ItemDatabase.Instance.Get("suspiciousstew");
    }

    /// <summary>
    /// Database order decides: the first matching recipe wins, and null entries are skipped.
    /// </summary>
    RecipeSO FindMatchingRecipe()
    {
        foreach (var recipe in database.recipes)
        {
            if (recipe == null) continue;

            if (SameIngredients(recipe.ingredients, currentIngredients))
                return recipe;
        }
        return null;
    }

    /// <summary>
    /// Compares the two lists as multisets and ignores CraftIngredient.quantity: each entry removes
    /// one copy of its item from a working copy of the input. Example: entries [tomato, onion]
    /// match [onion, tomato], but a single tomato entry with quantity 2 does not match [tomato,
    /// tomato], since the counts are 1 and 2.
    /// </summary>
    bool SameIngredients(List<CraftIngredient> recipeIngredients, List<ItemData> inputIngredients)
    {
        if (recipeIngredients.Count != inputIngredients.Count)
            return false;

        List<ItemData> tempInput = new List<ItemData>(inputIngredients);

        foreach (var reqIng in recipeIngredients)
        {
            // A null entry, or an entry with no item, makes the recipe unmatchable.
            if (reqIng == null || reqIng.item == null)
                return false;

            if (tempInput.Contains(reqIng.item))
            {
                tempInput.Remove(reqIng.item);
            }
            else
            {
                return false;
            }
        }

        return tempInput.Count == 0;
    }
}
