/*
 * Turns the items in the craft zone into a count per item and asks CraftSysteme for a recipe whose
 * ingredients match those counts exactly. On failure it queues a thought and plays a sound. On
 * success it consumes the zone's items, adds the result to the bag, plays a sound and refreshes
 * the recipe book.
 */
using System.Collections.Generic;
using UnityEngine;

public class CraftZoneCrafter : MonoBehaviour
{
    public CraftSysteme craftSystem;
    public RecipeCraftBook recipeCraftBook;

    public DialogueQueue dialogueQueue;
    public ConditionalDialogue thoughtsDialogue;

    public void TryCraft()
    {
        // Each occurrence adds one, so three copies of an item give a count of 3, which
        // CraftSysteme compares exactly with the recipe quantity.
        var dict = new Dictionary<ItemData, int>();

        foreach (var item in CraftZone.instance.itemsInCraft)
        {
            if (dict.ContainsKey(item))
                dict[item]++;
            else
                dict.Add(item, 1);
        }

        CraftRecipe result = craftSystem.TryCraft(dict);

        if (result == null)
        {
            dialogueQueue.EnqueueDialogue(thoughtsDialogue, DialogueCondition.FailedCraft, 1);

            AudioManager.Instance.PlayOneShot(
                AudioManager.Instance.GetSoundReference("Inventory", AudioData.Type.ONESHOT, "CraftFailure")
);
            return;
        }

        dialogueQueue.EnqueueDialogue(thoughtsDialogue, DialogueCondition.SuccessfulCraft, 1);
        //  Consommer les ingrédients
        ConsumeIngredients();

        // An "arrow" result is added three times in all: these two plus the one below.
        if(result.result.Key == "arrow")
        {
            InventaireBag.instance.AddItemToInventory(result.result);
            InventaireBag.instance.AddItemToInventory(result.result);

        }
        //  Ajouter le résultat dans ton inventaire
        InventaireBag.instance.AddItemToInventory(result.result);

        AudioManager.Instance.PlayOneShot(
            AudioManager.Instance.GetSoundReference("Inventory", AudioData.Type.ONESHOT, "CraftSuccess")
            );


        if (recipeCraftBook != null)
        {
            Debug.Log("[CraftZoneCrafter] RefreshBook appelé");
            recipeCraftBook.RefreshBook();
        }
        else
        {
            Debug.LogWarning("[CraftZoneCrafter] recipeCraftBook NON assigné");
        }
    }

    private void ConsumeIngredients()
    {
        CraftZone.instance.ConsumeItems();
    }

}
