/*
 * Lists the recipes that the items currently in the craft zone could lead to. The component waits
 * until CraftZone.instance exists, subscribes RefreshUI to its change event and refreshes once.
 * Each refresh shows the panel only while the zone holds items. It then writes one line per recipe
 * from craftSystem.GetPossibleRecipes, showing each required unit by the item's name when present
 * and by "?" when missing.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class PossibleCraftsUI : MonoBehaviour
{
    [SerializeField] private CraftSysteme craftSystem;
    [SerializeField] private TMP_Text possibleCraftsText;

    [Header("UI")]
    [SerializeField] private GameObject panel;

    void Start()
    {
        StartCoroutine(WaitForCraftZoneAndBind());
    }

    private IEnumerator WaitForCraftZoneAndBind()
    {
        // Polled once per frame until the instance exists; binding then happens once.
        while (CraftZone.instance == null)
        {
            yield return null;
        }

        CraftZone.instance.OnCraftZoneChanged += RefreshUI;
        RefreshUI();
    }

    void OnDestroy()
    {
        // Unsubscribes only if the zone still exists, so no call is made on a missing instance.
        if (CraftZone.instance != null)
        {
            CraftZone.instance.OnCraftZoneChanged -= RefreshUI;
        }
    }

    public void RefreshUI()
    {
        if (craftSystem == null)
        {
            Debug.LogWarning("craftSystem non assigné");
            return;
        }

        if (possibleCraftsText == null)
        {
            Debug.LogWarning("possibleCraftsText non assigné");
            return;
        }

        if (CraftZone.instance == null)
        {
            Debug.LogWarning("CraftZone.instance est NULL");
            return;
        }

        bool isCrafting = CraftZone.instance.itemsInCraft.Count > 0;

        if (panel != null)
        {
            panel.SetActive(isCrafting);
        }

        if (!isCrafting)
        {
            possibleCraftsText.text = "";
            return;
        }

        Dictionary<ItemData, int> currentIngredients = CraftZone.instance.BuildCurrentIngredients();
        List<CraftRecipe> possibleRecipes = craftSystem.GetPossibleRecipes(currentIngredients);

        if (possibleRecipes.Count == 0)
        {
            possibleCraftsText.text = "";
            return;
        }

        List<string> lines = new List<string>();

        foreach (CraftRecipe recipe in possibleRecipes)
        {
            lines.Add(BuildRecipeLine(recipe, currentIngredients));
        }

        possibleCraftsText.text = string.Join("\n", lines);
    }

    private string BuildRecipeLine(CraftRecipe recipe, Dictionary<ItemData, int> currentIngredients)
    {
        List<string> parts = new List<string>();

        foreach (CraftIngredient requiredIngredient in recipe.ingredients)
        {
            if (requiredIngredient == null) continue;
            if (requiredIngredient.item == null) continue;
            if (requiredIngredient.quantity <= 0) continue;

            int currentQuantity = 0;
            // TryGetValue leaves 0 when the item is absent, so every unit of that ingredient shows
            // as "?".
            currentIngredients.TryGetValue(requiredIngredient.item, out currentQuantity);

            // With 2 wood and 1 stone required and 1 wood present, this yields "Wood + ? + ?": one
            // name per unit held and one "?" for each unit still needed.
            for (int i = 0; i < requiredIngredient.quantity; i++)
            {
                if (i < currentQuantity)
                {
                    parts.Add(UpperFirst(requiredIngredient.item.nameItem));
                }
                else
                {
                    parts.Add("?");
                }
            }
        }

        return string.Join(" + ", parts);
    }

    private string UpperFirst(string value)
    {
        // Null or empty strings come back unchanged; "wood" becomes "Wood".
        if (string.IsNullOrEmpty(value)) return value;
        if (value.Length == 1) return value.ToUpper();

        return char.ToUpper(value[0]) + value.Substring(1);
    }
}
