using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

[System.Serializable]
public class PartRequirement
{
    public ItemData requiredItem; // The required item to unlock this part;
    public bool unlocked = false; // Part state (locked/unlocked)
}

/// <summary>
/// Repairs an object part by part, in a fixed order. Entry i of partsRequirements goes with entry i
/// of spawnableParts, and count is the number of parts already unlocked.
/// </summary>
public class RepairableItem : MonoBehaviour, ISerializable
{
    [SerializeField] private List<Transform> spawnableParts; // List of spawnable GameObjects
    [SerializeField] private List<PartRequirement> partsRequirements;

    // La zone déclenchant l'interaction avec la pièce à reparé
    [SerializeField] private InterractableDetection triggerBox;

    // Référence au message d'interaction
    [SerializeField] private GameObject inputText;
    private InputAction IAInteract;
    private int count = 0;

    public ConditionalDialogue thoughtsDialogue;
    public DialogueQueue dialogueQueue;

    void Start()
    {
        IAInteract = InputSystem.actions.FindAction("interact");
    }

    // Update is called once per frame
    void Update()
    {
        inputText.SetActive(triggerBox.interraction);
        if (triggerBox.interraction && IAInteract.WasPressedThisFrame() && count < spawnableParts.Count)
        {
            UnlockPart();
        }
    }

    // Unlock the next part if requirements are met
    private void UnlockPart()
    {
        // Parts unlock strictly in order. Once count reaches the number of parts, nothing more
        // happens.
        if (count >= spawnableParts.Count) // Unlock parts in order
        {
            return;
        }

        var nextPart = partsRequirements[count];

        bool partFound = false;

        // Vérifiez si l'item requis est dans l'inventaire
        for (int i = 0; i < InventaireBag.instance.itemsInInventory.Count; i++)
        {
            // Items match by nameItem, not by reference. The first matching inventory entry is the
            // one used.
            if (InventaireBag.instance.itemsInInventory[i].nameItem == nextPart.requiredItem.nameItem)
            {
                partFound = true;

                // Déverrouillez et activez la pièce
                if (spawnableParts[count] != null)
                {
                    spawnableParts[count].gameObject.SetActive(true);
                }

                nextPart.unlocked = true;
                count++; // Passez à la pièce suivante

                // Story dialogue depends on the Key of the item just used.
                if (nextPart.requiredItem.Key == "radio")
                {
                    DynamicDialogueManager.Instance.ShowStoryDialogue(thoughtsDialogue, StoryEvent.ReaparedRadio);
                }
                else if (nextPart.requiredItem.Key == "antenna")
                {
                    DynamicDialogueManager.Instance.ShowStoryDialogue(thoughtsDialogue, StoryEvent.RepairedAntenna);
                }

                // Supprimez l'item de l'inventaire
                InventaireBag.instance.RemoveItemFromInventory(InventaireBag.instance.itemsInInventory[i]);
                // One part is taken per repair: return once it has been removed from the inventory.
                return;
            }
        }

        // Si l'item n'est pas trouvé, affichez un message ou faites autre chose
        if (!partFound)
        {
            // Reached only when no inventory entry matched.
            dialogueQueue.EnqueueDialogue(thoughtsDialogue, DialogueCondition.ReapairedItem, 0);
            Debug.Log("Tu n'as pas l'objet requis : " + nextPart.requiredItem.nameItem);
        }
    }

    // Unlock the next part without checking the requirements
    private void UnlockPartWithoutCondition()
    {
        if (count >= spawnableParts.Count) // Unlock parts in order
        {
            return;
        }

        var nextPart = partsRequirements[count];

        // Déverrouillez et activez la pièce
        if (spawnableParts[count] != null)
        {
            spawnableParts[count].gameObject.SetActive(true);
        }

        nextPart.unlocked = true;
        count++; // Passez à la pièce suivante
    }

    // Pour la sauvegarde
    public virtual bool Serialize(GlobalSave save)
    {
        // Only the unlocked-part count is stored. The unlocked flags are rebuilt on load by
        // replaying unlocks.
        TuplePerso<string, int> o = new TuplePerso<string, int>();
        // Entries are matched by GameObject name, so repairable objects need distinct names.
        o.Item1 = this.name;
        o.Item2 = count;
        save.repairaibleObjects.repairableObjects.Add(o);

        return true;
    }
    public virtual bool Deserialize(GlobalSave save)
    {
        foreach(TuplePerso<string, int> o in save.repairaibleObjects.repairableObjects)
        {
            if (o.Item1 == this.name)
            {
                // Replays the unlocks with no inventory check and no dialogue. Counts above the
                // part total stop at the last part.
                count = 0;
                for (int i = 0; i < o.Item2; i++)
                {
                    UnlockPartWithoutCondition();
                }
            }
        }
        return true;
    }
}
