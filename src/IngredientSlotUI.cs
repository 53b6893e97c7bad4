/*
 * Fills one ingredient slot with the ingredient's icon and its quantity as text, so a quantity of
 * 3 shows "x3".
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class IngredientSlotUI : MonoBehaviour
{
    public Image icon;
    public TMP_Text quantityText;

    public void Setup(CraftIngredient ingredient)
    {
        Debug.Log($"[IngredientSlotUI] Setup : {ingredient.item.name} x{ingredient.quantity}");

        icon.sprite = ingredient.icon;
        quantityText.text = "x" + ingredient.quantity;
    }
}
