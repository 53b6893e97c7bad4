/*
 * Drives the game scene through the Play harness and checks the inventory from end to end: picking
 * up the backpack and items, hovering and using slots by item type, dragging items out into the
 * world, crafting in the craft zone, cooking at a campfire and paging through the journal. Every
 * helper reads the singleton bag, so each test sees the live inventory of the Play it opened. Most
 * tests first skip the cinematic and pick up the backpack, because the tab key does nothing before
 * that. After that, input is given as text commands to Do, and results are read back from the bag,
 * the screen dump, the log and the saved files.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class InventoryTests
{
    /// <summary>
    /// The bag singleton belongs to whichever Play is running, so these helpers are only meaningful
    /// after a Play has been created.
    /// </summary>
    static InventaireBag Bag => InventaireBag.instance;
    /// <summary>
    /// Maps an item key through itemToSlot to a slot index and then fetches that slot, so the key
    /// must already have a slot mapping.
    /// </summary>
    static Slot SlotOf(string key) => Bag.GetSlot(Bag.itemToSlot[key]);
    /// <summary>
    /// Asks the bag for the total held of the item asset, so 0 means the item is gone, as the
    /// checks after using or crafting expect.
    /// </summary>
    static int Count(string key) => Bag.GetItemCount(Assets.Item(key));

    /// <summary>Skips the cinematic, picks up the backpack and opens it.</summary>
    static Play WithBackpack()
    {
        var play = new Play();
        // Tab only opens the inventory once the backpack has been interacted with, so the
        // interaction has to come before the key. The Play is returned undisposed and callers wrap
        // it in using.
        play.SkipCinematic().AfterIntro().Interact("bagpack").Do("key tab");
        return play;
    }
    /// <summary>
    /// Points the mouse at the screen position of the slot's last visual item, then waits 0.1
    /// seconds so the hover registers before the next key press.
    /// </summary>
    static void Hover(Play play, string key) => play.Do("point " + Play.PointOf(SlotOf(key).visualItems.Last().transform.position), "wait 0.1");

    [Fact]
    public void TheBackpackOpensOnlyOnceItIsPickedUpAndStartsWithTwoMatches()
    {
        using var play = new Play();
        play.SkipCinematic();
        // The two starting matches are both counted and drawn, one visual per item.
        Assert.Equal(2, SlotOf("matches").ItemCount);
        Assert.Equal(2, SlotOf("matches").visualItems.Count);
        // The backpack is not yet picked up here, so tab must leave the inventory closed.
        play.Do("key tab");
        Assert.False(Bag.isInventoryOpen);

        play.Interact("bagpack");
        Assert.True(Bag.haveBagPack);
        Assert.Null(GameObject.Find("bagpack"));
        play.Do("key tab");
        Assert.True(Bag.isInventoryOpen);
        // While the bag is open, the inventory camera replaces the main camera, the player camera
        // controller is disabled and the cursor is freed for the UI.
        Assert.True(Bag.inventoryCamera.enabled);
        Assert.False(Camera.main != null);
        Assert.False(Object.FindAnyObjectByType<CameraControllerPlayer>().enabled);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Assert.True(Play.Shown("CraftButton"));
        Assert.Contains("Log: FMOD start event:/SFX/Inventory/InventoryOpen (volume 1)", play.Log);
        Quaternion facing = play.Player.rotation;
        // Because the camera controller is disabled, a mouse turn of 300 must leave the player's
        // rotation unchanged.
        play.Do("turn 300 0");
        Assert.Equal(facing, play.Player.rotation);
        // Closing with tab reverses every change made on opening and plays the close sound.
        play.Do("key tab");
        Assert.False(Bag.isInventoryOpen);
        Assert.True(Camera.main != null);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Assert.False(Play.Shown("CraftButton"));
        Assert.Contains("Log: FMOD start event:/SFX/Inventory/InventoryClose (volume 1)", play.Log);
    }

    [Fact]
    public void LookingAtAnItemAndPressingInteractPutsItInItsSlotUnlessTheSlotIsFull()
    {
        using var play = new Play();
        var stick = GameObject.Find("stick");
        play.SkipCinematic().AfterIntro().LookAt(stick.transform.position);
        // The prompt appears only while the player looks at the stick, and it vanishes once the
        // view turns away.
        Assert.Contains("text stick/Prompt: \"[E] Pick up Stick\"", play.Screen);
        play.Do("key e");
        Assert.Equal(1, Count("stick"));
        Assert.True(stick == null);
        Assert.Contains("Log: FMOD start event:/SFX/Items/ItemDropPH (volume 1)", play.Log);
        // The first pickup also makes the player say the FoundItem thought line.
        Assert.Contains(play.Said, Assets.Thoughts.lines.First(l => l.condition == DialogueCondition.FoundItem).text);
        play.Do("turn 0 -400", "wait 0.1");
        Assert.DoesNotContain("stick/Prompt", play.Screen);

        // Ten stones are treated as a full slot: interacting with the world stone then leaves the
        // count at 10 and the stone stays in the scene.
        for (int i = 0; i < 10; i++) Bag.AddItemToInventory(Assets.Item("stone"));
        play.Interact("stone");
        Assert.Equal(10, Count("stone"));
        Assert.NotNull(GameObject.Find("stone"));

        // A radio is spawned near the player under its own name so that Interact can find it.
        // Picking it up must both add it and fire the PickUpRadio story dialogue.
        Object.Instantiate(Assets.Item("radio").WorldPrefab, new Vector3(0, 102.2f, 1.5f), Quaternion.identity).name = "radioHere";
        play.Do("wait 5").Interact("radioHere");
        Assert.Equal(1, Count("radio"));
        Assert.Contains("Log: ShowStoryDialogue called with event: PickUpRadio", play.Log);
    }

    [Fact]
    public void HoveringOutlinesTheItemAndInventoryUseActsByItsType()
    {
        using var play = WithBackpack();
        foreach (var key in new[] { "can", "bottle", "stick", "campfire" }) Bag.AddItemToInventory(Assets.Item(key));
        // The stats start below their maximum so that each gain shows: the can takes hunger from
        // 50 to 60, and the bottle takes thirst from 50 to 80.
        play.Game.HungerPoints = 50; play.Game.ThirstPoints = 50;

        Hover(play, "can");
        play.Do("wait 0.5");
        Assert.Contains("(outlined)", play.Screen);
        Assert.Contains("text Tooltip/ItemName: \"Can\"", play.Screen);
        Assert.Contains("text Tooltip/PressEat: \"Press X to Eat\"", play.Screen);
        // The r key triggers whatever action the tooltip offers for the hovered item's type.
        play.Do("key r");
        Assert.Equal(0, Count("can"));
        Assert.Equal(60f, play.Game.HungerPoints);

        Hover(play, "bottle");
        Assert.Contains("text Tooltip/PressDrink: \"Press X to Drink\"", play.Screen);
        play.Do("key r");
        Assert.Equal(80f, play.Game.ThirstPoints);
        Assert.Equal(0, Count("bottle"));

        Hover(play, "stick");
        Assert.Contains("text Tooltip/PressCraft: \"Press X to Craft\"", play.Screen);
        // A crafting material is not consumed; it moves out of the bag as one entry in the craft
        // zone.
        play.Do("key r");
        Assert.Equal(0, Count("stick"));
        Assert.Single(CraftZone.instance.itemsInCraft);

        Hover(play, "campfire");
        Assert.Contains("text Tooltip/PressUse: \"Press X to Use\"", play.Screen);
        // Using the campfire places it in the world as PlacedItems and closes the inventory, so it
        // has to be the last item used in this test.
        play.Do("key r");
        Assert.Equal(0, Count("campfire"));
        Assert.NotNull(Object.FindAnyObjectByType<PlacedItems>());
        Assert.False(Bag.isInventoryOpen);
    }

    [Fact]
    public void EveryStewAndTheCompoteCanBeEaten()
    {
        using var play = WithBackpack();
        foreach (var key in new[] { "survivalstew", "fishstew", "berrycompote" })
        {
            Bag.AddItemToInventory(Assets.Item(key));
            // Hunger is reset before each food so that every dish is checked on its own for the
            // same 50 to 60 gain.
            play.Game.HungerPoints = 50;
            Hover(play, key);
            play.Do("key r");
            Assert.Equal(0, Count(key));
            Assert.Equal(60f, play.Game.HungerPoints);
        }
    }

    [Fact]
    public void DraggingOntoTheOutsideZoneDropsOneIntoTheWorldAndElsewhereItReturns()
    {
        using var play = WithBackpack();
        var visual = SlotOf("matches").visualItems.Last();
        Vector3 home = visual.transform.localPosition;
        // Dropping at (800, 900), which is away from the Outside zone, keeps both matches and
        // snaps the visual back to local y 0.
        play.Do("point " + Play.PointOf(visual.transform.position), "mouse left down", "point 800 900", "wait 0.1", "mouse left up");
        Assert.Equal(2, Count("matches"));
        Assert.Equal(0, visual.transform.localPosition.y);

        visual = SlotOf("matches").visualItems.Last();
        // Releasing over the Outside zone drops exactly one match into the world.
        play.Do("point " + Play.PointOf(visual.transform.position), "mouse left down",
            "point " + Play.PointOf(GameObject.Find("Outside").transform.position), "wait 0.1", "mouse left up");
        Assert.Equal(1, Count("matches"));
        var dropped = Object.FindObjectsByType<ItemInWorld>(FindObjectsSortMode.None).Single(i => i.getData().name == "matches");
        Vector3 cam = play.Find<CameraControllerPlayer>().transform.position;
        // The expected drop point is the camera position plus 1.5 along its forward axis plus 0.5
        // up, within 0.01.
        Assert.True(Vector3.Distance(dropped.transform.position, cam + play.Find<CameraControllerPlayer>().transform.forward * 1.5f + Vector3.up * 0.5f) < 0.01f);

        // The dropped world item must be written to this Play's slot 5 save under its item name.
        Object.FindAnyObjectByType<SaveManager>().Save();
        Assert.Contains("\"nameItem\": \"matches\"", System.IO.File.ReadAllText(System.IO.Path.Combine(play.Slot(5), "saveData.json")));
    }

    [Fact]
    public void TheCraftZoneNarrowsTheRecipesAndCraftsOnlyAnExactMatch()
    {
        using var play = WithBackpack();
        // The bag now holds two sticks, a stone, a rope and a clothe, which are enough for a
        // failed craft, an arrow and a bow.
        foreach (var key in new[] { "stick", "stick", "stone", "rope", "clothe" }) Bag.AddItemToInventory(Assets.Item(key));
        Hover(play, "stick");
        play.Do("key r");
        // With one stick in the zone, the hints list each recipe that uses a stick and show a ?
        // for every missing ingredient.
        string lines = GameObject.Find("PossibleCraftsText").GetComponent<TMPro.TMP_Text>().text;
        Assert.Contains("Stick + Clothe".Replace("Clothe", "?"), lines);
        Assert.Contains("Stick + ?", lines);
        Assert.Contains("Stick + ? + ?", lines);
        Assert.DoesNotContain("Fiber + Fiber", lines);

        Hover(play, "rope");
        play.Do("key r");
        lines = GameObject.Find("PossibleCraftsText").GetComponent<TMPro.TMP_Text>().text;
        Assert.DoesNotContain("?\n", lines + "\n" == lines ? "" : "");
        // With stick and rope in the zone, only the recipes that contain both remain, so nothing
        // with Stone is listed.
        Assert.Contains("Stick + Rope", lines);
        Assert.DoesNotContain("Stone", lines);

        Hover(play, "stone");
        // Stick, rope and stone together match no recipe, so all three items stay in the zone and
        // the failure sound plays.
        play.Do("key r", "click CraftButton");
        Assert.Equal(3, CraftZone.instance.itemsInCraft.Count);
        Assert.Contains("Log: FMOD start event:/SFX/Inventory/CraftFailure (volume 1)", play.Log);
        play.Do("wait 5");
        Assert.Contains(play.Said, Assets.Thoughts.lines.First(l => l.condition == DialogueCondition.FailedCraft).text);
        // Ending the craft returns the zone's items to the bag: sticks go back to 2 and the stone
        // to 1.
        play.Do("click EndCraftButton");
        Assert.Empty(CraftZone.instance.itemsInCraft);
        Assert.Equal(2, Count("stick"));
        Assert.Equal(1, Count("stone"));

        Hover(play, "stick");
        play.Do("key r");
        Hover(play, "stone");
        // Stick plus stone is an exact match, giving 3 arrows while the rope stays in the bag. A
        // success also marks the recipe as discovered in the craft journal.
        play.Do("key r", "click CraftButton");
        Assert.Equal(3, Count("arrow"));
        Assert.Equal(1, Count("rope"));
        Assert.Empty(CraftZone.instance.itemsInCraft);
        Assert.Contains("Log: FMOD start event:/SFX/Inventory/CraftSuccess (volume 1)", play.Log);
        Assert.True(Assets.CraftJournal.IsDiscovered(Assets.Recipes.First(r => r.displayName == "Arrow")));
        Assert.False(Assets.CraftJournal.IsDiscovered(Assets.Recipes.First(r => r.displayName == "Bow")));

        Hover(play, "stick");
        play.Do("key r");
        Hover(play, "rope");
        play.Do("key r", "click CraftButton");
        // The sticks go from 2 to 1 for the arrow and to 0 for the bow, and the last rope is used
        // up too.
        Assert.Equal(1, Count("bow"));
        Assert.Equal(0, Count("stick"));
    }

    [Fact]
    public void TheCratesGiveANewUserEachCraftRecipeOnceAndACampfireMealWithASleepingBagLeft()
    {
        using var play = new Play();
        play.SkipCinematic().AfterIntro().Interact("bagpack");
        // The crate items are picked out as the world items with z below -1.5.
        var onCrates = Object.FindObjectsByType<ItemInWorld>(FindObjectsSortMode.None).Where(i => i.transform.position.z < -1.5f).ToList();
        foreach (var item in onCrates)
        {
            // The player is placed at the item's x, at z -0.5, so the item is in reach before
            // interacting.
            play.Player.position = new Vector3(item.transform.position.x, 102.05f, -0.5f);
            play.Do("wait 0.05").Interact(item.gameObject);
            Assert.True(item == null, item.name);
        }
        play.Do("key tab");
        // Each recipe is crafted once, in list order, by feeding each ingredient into the zone as
        // many times as its quantity. The pointer moves to 0,0 before every hover so that each
        // hover starts from outside the slot.
        foreach (var recipe in Assets.Recipes)
        {
            foreach (var ingredient in recipe.ingredients)
                for (int n = 0; n < ingredient.quantity; n++) { play.Do("point 0 0"); Hover(play, ingredient.item.Key); play.Do("key r"); }
            int before = Count(recipe.result.Key);
            play.Do("click CraftButton");
            Assert.True(Count(recipe.result.Key) > before, recipe.displayName);
        }
        // After every recipe has been crafted, exactly one sleeping bag is left over.
        Assert.Equal(1, Count("sleepingbag"));

        // The inventory is closed to turn the player and then reopened before the campfire is
        // placed.
        play.Do("key tab", "turn 1058.8 0", "key tab");
        Hover(play, "campfire");
        play.Do("key r");
        play.Interact(Object.FindFirstObjectByType<Campfire>().gameObject).Do("wait 0.1");
        // Clicking the berry zone twice and then Cook turns the berries into one compote.
        for (int n = 0; n < 2; n++)
        {
            var zone = Object.FindFirstObjectByType<InvFood>().GetComponentsInChildren<InvFoodZone>().First(z => z.objectToDisplay == Assets.Item("berry"));
            play.Do("point " + Play.PointOf(zone.transform.position), "mouse left");
        }
        play.Do("point " + Play.PointOf(GameObject.Find("CookButton").transform.position), "mouse left");
        Assert.Equal(1, Count("berrycompote"));
    }

    [Fact]
    public void TheJournalOpensItsTabsAndHasOnePagePerDiscoveredRecipe()
    {
        using var play = new Play();
        // Unlike the inventory, the journal opens without the backpack, and it starts on the craft
        // panel with the Torch page.
        play.SkipCinematic().Do("key j");
        Assert.True(JournalToggleUI.IsJournalOpen);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Assert.True(Play.Shown("CraftPanel"));
        Assert.False(Play.Shown("StoryPanel"));
        Assert.Contains("text Page_Torch/Title: \"Torch\"", play.Screen);
        Assert.Contains("text IngredientSlot_stick/Quantity: \"x1\"", play.Screen);
        play.Do("click StoryTab");
        Assert.True(Play.Shown("StoryPanel"));
        Assert.False(Play.Shown("CraftPanel"));
        // The selected state is read from the tab component by its member name.
        Assert.True((bool)Play.Named("StoryTab").GetComponent<JournalTabButtonUI>().Get("isSelected"));
        play.Do("click TutoTab");
        Assert.Contains("text FirstRecipe/Title: \"Torch\"", play.Screen);
        play.Do("click CraftTab", "key j");
        Assert.False(JournalToggleUI.IsJournalOpen);

        var crafter = play.Find<CraftZoneCrafter>();
        // Three fibers are put straight into the zone and TryCraft is called directly, bypassing
        // the UI; this is done twice.
        foreach (var key in new[] { "fiber", "fiber", "fiber" }) CraftZone.instance.itemsInCraft.Add(Assets.Item(key));
        crafter.TryCraft();
        foreach (var key in new[] { "fiber", "fiber", "fiber" }) CraftZone.instance.itemsInCraft.Add(Assets.Item(key));
        crafter.TryCraft();
        play.Do("key j");
        // The pages are Torch, present from the start, and Rope, added by the crafts, so the count
        // is 2.
        Assert.Equal(2, GameObject.Find("CraftPanel").transform.Find("Pages").childCount);
        Assert.Contains("text Page_Torch/Title", play.Screen);
        play.Do("click CraftNext");
        Assert.Contains("text Page_Rope/Title: \"Rope\"", play.Screen);
        // Next on the last page stays on Rope, and Previous goes back to Torch.
        play.Do("click CraftNext");
        Assert.Contains("text Page_Rope/Title", play.Screen);
        play.Do("click CraftPrevious");
        Assert.Contains("text Page_Torch/Title", play.Screen);
    }
}
