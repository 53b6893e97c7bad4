/*
 * Fills one recipe page with the recipe's title, description and illustration, and rebuilds one
 * ingredient slot from the prefab for each listed ingredient on every Setup call.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CookingPageUI : MonoBehaviour
{
    [Header("UI References")]
    [SerializeField] private TMP_Text titleText;
    [SerializeField] private TMP_Text descriptionText;
    [SerializeField] private Image illustrationImage;

    [Header("Ingredients")]
    [SerializeField] private Transform ingredientContainer;
    [SerializeField] private GameObject ingredientSlotPrefab;

    public void Setup(RecipeSO recipe)
    {
        // A null recipe leaves the page's previous content unchanged.
        if (recipe == null) return;

        Debug.Log("[CookingPageUI] Setup recette : " + recipe.recipeName);

        titleText.text = recipe.recipeName;
        descriptionText.text = recipe.description;

        // The illustration is optional; the title and description texts are assumed to be
        // assigned.
        if (illustrationImage != null)
            illustrationImage.sprite = recipe.illustration;

        // nettoyage des anciens slots
        foreach (Transform child in ingredientContainer)
            Destroy(child.gameObject);

        // recréation des slots
        foreach (CraftIngredient ingredient in recipe.ingredients)
        {
            // Entries without an item get no slot, so the slot count can be lower than the
            // ingredient count.
            if (ingredient == null || ingredient.item == null) continue;

            Debug.Log("[CookingPageUI] Ingredient : " + ingredient.item.name + " x" + ingredient.quantity);

            // Destroy takes effect at the end of the frame, so the old slots remain children
            // alongside these new ones until then.
            GameObject slot = Instantiate(ingredientSlotPrefab, ingredientContainer);
            slot.name = "Ingredient_" + ingredient.item.name;

            IngredientSlotUI slotUI = slot.GetComponent<IngredientSlotUI>();
            if (slotUI != null)
                slotUI.Setup(ingredient);
            else
                Debug.LogWarning("[CookingPageUI] IngredientSlotUI manquant sur le prefab.");
        }
    }
}
