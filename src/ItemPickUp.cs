/*
 * Picks up a world item. It looks up the item's slot type, plays a sound and shows a story or
 * found-item thought. It then flags the backpack, or adds the item when its slot has room. The
 * world object is destroyed only in those two cases.
 */
using UnityEngine;

public class ItemPickUp : MonoBehaviour
{

    private InventaireBag inventaireBagPtr;
    private string itemKey;

    public ConditionalDialogue thoughtsDialogue;
    private DialogueQueue dialogueQueue;

    void Start()
    {
        inventaireBagPtr = InventaireBag.instance;
        itemKey = GetComponent<ItemInWorld>().getData().Key;
        dialogueQueue = FindFirstObjectByType<DialogueQueue>();
    }

    public void PickUp()
    {
        SlotType slotType;
        // A key with no entry leaves slotType at its default value.
        inventaireBagPtr.itemToSlot.TryGetValue(itemKey, out slotType);

        Slot slot = inventaireBagPtr.GetSlot(slotType);
        bool toDestroy = false;

        AudioManager.Instance.PlayOneShot(AudioManager.Instance.GetSoundReference("ItemsEvents", AudioData.Type.ONESHOT, "ItemDropPH"), default);

        if(itemKey == "radio")
        {
            DynamicDialogueManager.Instance.ShowStoryDialogue(thoughtsDialogue, StoryEvent.PickUpRadio);
        }
        else if (itemKey == "antenna")
        {
            DynamicDialogueManager.Instance.ShowStoryDialogue(thoughtsDialogue, StoryEvent.PickUpAntenna);
        }
        else
        {
            dialogueQueue.EnqueueDialogue(thoughtsDialogue, DialogueCondition.FoundItem, 2);
        }

        // The backpack sets haveBagPack instead of filling a slot, so its slot count is never
        // checked.
        if (itemKey == "bagpack")
        {
            InventaireBag.instance.haveBagPack = true;
            toDestroy = true;
        }
        else if(slot.nbItemPerSlot < slot.maxItem)
        {
            inventaireBagPtr.AddItemToInventory(ItemDatabase.Instance.Get(itemKey));
            toDestroy = true;
        }
        
        if (toDestroy)
        {
            Destroy(gameObject);
        }
    }
}
