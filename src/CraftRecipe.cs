/*
 * Crafting recipe asset with a hidden serialized ID readable through RecipeID, display text and
 * art, ingredient entries and the result item. CraftSysteme sums each item's quantities into its
 * lookup key, so a craft matches only when the counts are equal.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "CraftRecipe", menuName = "Craft/CraftRecipe")]
public class CraftRecipe : ScriptableObject
{
    [SerializeField, HideInInspector]
    private string recipeID;  // ⬅ stocké mais caché
    public string RecipeID => recipeID;  // Lecture seule pour d’autres scripts

    [Header("Affichage")]
    public string displayName;
    [TextArea(3, 6)] public string description;
    public Sprite illustration;

    [Header("Ingredients requis")]
    public List<CraftIngredient> ingredients = new List<CraftIngredient>();

    [Header("Résultat")]
    public ItemData result;
}
