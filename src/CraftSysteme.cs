using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Matches crafting input exactly against recipes, and lists recipes that partial input could still
/// lead to.
/// </summary>
public class CraftSysteme : MonoBehaviour
{
    [Header("Toutes les recettes du jeu")]
    public List<CraftRecipe> allRecipes = new List<CraftRecipe>();

    // key -> recipe
    private Dictionary<string, CraftRecipe> recipeByKey = new Dictionary<string, CraftRecipe>();

    public Craft_Journal journal;

    private void Awake()
    {
        // The lookup is built once. Recipes added to allRecipes later are missing from TryCraft
        // but are seen by GetPossibleRecipes.
        BuildRecipeLookup();
    }

    /// <summary>
    /// Construit le dictionnaire de recettes indexées par "key" en fonction des ingrédients.
    /// </summary>
    private void BuildRecipeLookup()
    {
        recipeByKey.Clear();

        foreach (var recipe in allRecipes)
        {
            if (recipe == null)
                continue;

            string key = BuildKeyFromIngredients(recipe.ingredients);

            // A recipe whose lines are all invalid gets no key and can never be crafted.
            if (string.IsNullOrEmpty(key))
                continue;

            // On a duplicate key the recipe earlier in allRecipes is kept.
            if (!recipeByKey.ContainsKey(key))
            {
                recipeByKey.Add(key, recipe);
            }
            else
            {
                Debug.LogWarning("[CraftSysteme] Doublon de recette (mêmes ingrédients).");
            }
        }
    }

    /// <summary>
    /// Essaie de crafter avec le dictionnaire donné.
    /// Si une recette est trouvée, elle est ajoutée au journal.
    /// </summary>
    public CraftRecipe TryCraft(Dictionary<ItemData, int> playerIngredients)
    {
        // The match is exact: the player's items and counts must equal the recipe's summed
        // quantities, with no extra items.
        string key = BuildKeyFromDict(playerIngredients);

        if (string.IsNullOrEmpty(key))
        {
            Debug.Log("[CraftSysteme] Key vide.");
            return null;
        }

        Debug.Log("[CraftSysteme] Key joueur : " + key);

        if (recipeByKey.TryGetValue(key, out CraftRecipe recipe))
        {
            Debug.Log("[CraftSysteme] Recette trouvée : " + recipe.displayName);

            if (journal == null)
            {
                Debug.LogWarning("[CraftSysteme] Journal non assigné.");
            }
            else
            {
                bool added = journal.AddRecipe(recipe);
                Debug.Log("[CraftSysteme] Ajout au journal ? " + added);
            }

            return recipe;
        }

        Debug.Log("[CraftSysteme] Aucune recette trouvée pour cette key.");
        return null;
    }

    /// <summary>
    /// Renvoie toutes les recettes réalisables avec les ingrédients actuels.
    /// Pour chaque recette, tous les ingrédients du joueur doivent être dans la recette,
    /// et les quantités du joueur ne doivent pas dépasser celles requises.
    /// </summary>
    public List<CraftRecipe> GetPossibleRecipes(Dictionary<ItemData, int> currentIngredients)
    {
        List<CraftRecipe> possible = new List<CraftRecipe>();

        // Null or empty input gives an empty list rather than every recipe.
        if (currentIngredients == null || currentIngredients.Count == 0)
            return possible;

        foreach (var recipe in allRecipes)
        {
            if (recipe == null)
                continue;

            if (IsRecipePossible(recipe, currentIngredients))
            {
                possible.Add(recipe);
            }
        }

        return possible;
    }

    /// <summary>
    /// Vérifie si la recette est "craftable" avec les ingrédients fournis.
    /// Tous les ingrédients du joueur doivent être dans la recette,
    /// et les quantités du joueur ne doivent pas dépasser le strict nécessaire.
    /// </summary>
    private bool IsRecipePossible(CraftRecipe recipe, Dictionary<ItemData, int> currentIngredients)
    {
        // Construire le dictionnaire des ingrédients requis par la recette
        var recipeNeeds = BuildIngredientDictionary(recipe.ingredients);

        // Rejeter si un ingrédient du joueur n'est pas dans la recette
        // ou si sa quantité dépasse la quantité requise
        foreach (var kvp in currentIngredients)
        {
            ItemData item = kvp.Key;
            int playerQty = kvp.Value;

            // Entries at zero or below are ignored, as if absent.
            if (item == null || playerQty <= 0)
                continue;

            if (!recipeNeeds.TryGetValue(item, out int neededQty))
            {
                // Ingrédient non requis par cette recette -> pas une recette possible
                return false;
            }

            if (playerQty > neededQty)
            {
                // Le joueur a "trop" de cet ingrédient -> recette impossible
                return false;
            }
        }

        // Items the recipe needs but the player lacks are allowed. With a recipe of A:2, B:1,
        // input A:1 is possible, while A:3 or any C is not.
        return true;
    }

    /// <summary>
    /// Construit un dictionnaire ItemData -> quantité à partir d'une liste de CraftIngredient.
    /// </summary>
    private Dictionary<ItemData, int> BuildIngredientDictionary(List<CraftIngredient> ingredients)
    {
        var dict = new Dictionary<ItemData, int>();

        foreach (var ing in ingredients)
        {
            if (ing == null || ing.item == null || ing.quantity <= 0)
                continue;

            // Repeated lines add up: A×1 plus A×2 gives A:3.
            if (dict.ContainsKey(ing.item))
            {
                dict[ing.item] += ing.quantity;
            }
            else
            {
                dict.Add(ing.item, ing.quantity);
            }
        }

        return dict;
    }

    #region Gestion des ingrédients & key

    /// <summary>
    /// Construit la key à partir d'une liste de CraftIngredient.
    /// </summary>
    private string BuildKeyFromIngredients(List<CraftIngredient> ingredients)
    {
        var dict = new Dictionary<ItemData, int>();

        foreach (var ing in ingredients)
        {
            if (ing == null || ing.item == null || ing.quantity <= 0)
                continue;

            if (dict.ContainsKey(ing.item))
                dict[ing.item] += ing.quantity;
            else
                dict.Add(ing.item, ing.quantity);
        }

        // This sums the same way as BuildIngredientDictionary, so recipe keys and player keys
        // compare alike.
        return BuildKeyFromDict(dict);
    }

    /// <summary>
    /// Construit la key à partir d'un dictionnaire ItemData -> quantité.
    /// </summary>
    private string BuildKeyFromDict(Dictionary<ItemData, int> dict)
    {
        // Null signals "no key". TryCraft treats it as no match.
        if (dict == null || dict.Count == 0)
            return null;

        var parts = new List<(string guid, int qty)>(dict.Count);

        foreach (var pair in dict)
        {
            var item = pair.Key;
            int qty = pair.Value;

            if (item == null || qty <= 0)
                continue;

            string guid = item.Guid; // suppose que ItemData a un GUID unique
            parts.Add((guid, qty));
        }

        if (parts.Count == 0)
            return null;

        // Tri pour avoir une key stable peu importe l’ordre des ingrédients
        parts.Sort((a, b) => string.CompareOrdinal(a.guid, b.guid));

        // Sorted by ordinal GUID so dictionary order cannot change the key. The result looks like
        // "guidA:2|guidB:1".
        var sb = new System.Text.StringBuilder();

        for (int i = 0; i < parts.Count; i++)
        {
            if (i > 0) sb.Append('|');
            sb.Append(parts[i].guid)
              .Append(':')
              .Append(parts[i].qty);
        }

        return sb.ToString();
    }
    #endregion
}
