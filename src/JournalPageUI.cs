/*
 * Fills one recipe page. The title, description and illustration come from the recipe, and the
 * ingredient row is rebuilt with one slot prefab per ingredient, each set up through
 * IngredientSlotUI.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class JournalPageUI : MonoBehaviour
{
    [Header("UI References")]
    public TMP_Text titleText;
    public TMP_Text descriptionText;
    public Image illustrationImage;
    public Transform ingredientContainer;
    public GameObject ingredientSlotPrefab;
    
    public void Setup(CraftRecipe recipe)
    {
        // A null recipe leaves the page as it was.
        if (recipe == null) return;

        Debug.Log("[JournalPageUI] Setup recette : " + recipe.displayName);
        Debug.Log("[JournalPageUI] Nb ingrédients : " + recipe.ingredients.Count);

        titleText.text = recipe.displayName;
        descriptionText.text = recipe.description;
        illustrationImage.sprite = recipe.illustration;

        // Nettoyage
        foreach (Transform child in ingredientContainer)
        {
            // Destroy takes effect at the end of the frame, so old slots are still children during
            // this call and removing them inside the loop does not disturb the iteration.
            Destroy(child.gameObject);
        }

        foreach (CraftIngredient ingredient in recipe.ingredients)
        {
            Debug.Log($"[JournalPageUI] Création slot pour : {ingredient.item.name} x{ingredient.quantity}");

            GameObject slot = Instantiate(ingredientSlotPrefab, ingredientContainer);
            slot.name = "IngredientSlot_" + ingredient.item.name;

            IngredientSlotUI slotUI = slot.GetComponent<IngredientSlotUI>();
            if (slotUI != null)
            {
                slotUI.Setup(ingredient);
            }
            else
            {
                Debug.LogWarning("[JournalPageUI] IngredientSlotUI manquant sur le prefab");
            }
        }
    }
}
