/*
 * Cooking recipe asset with a hidden serialized ID exposed read-only, display text and art,
 * ingredient entries and the result item. RecepieScript matches one item per entry, so quantity
 * does not affect a cooking match.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "NewRecipe", menuName = "Cooking/Recipe")]
public class RecipeSO : ScriptableObject
{
    [SerializeField, HideInInspector]
    private string recipeID;  // ⬅ stocké mais caché
    public string RecipeID => recipeID;  // Lecture seule pour d’autres scripts

    [Header("Display")]
    public string recipeName;
    [TextArea(3, 6)] public string description;
    public Sprite illustration;

    [Header("Ingredients")]
    public List<CraftIngredient> ingredients = new List<CraftIngredient>();

    [Header("Result")]
    public ItemData result;
}
