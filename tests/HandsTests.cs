/*
 * Plays scripted game sessions through Play and checks the outcome in the shared backpack, the
 * scene objects, the on-screen text, the spoken thoughts and the save files. Every test starts
 * from Ready, which skips the cinematic and intro, grants the backpack and adds the named items.
 * The tests then drive the game only with Play.Do command strings (key, mouse, point, turn, wait)
 * or with Interact. Use and DropPan take items out the way a player would, by pointing at a slot's
 * visual item. All tests read InventaireBag.instance and objects found in the scene, so each
 * assertion depends on the commands before it. The save tests open a second Play on the first
 * one's folder to load what was saved.
 */
using System.Linq;
using FMODUnity;
using UnityEngine;
using Xunit;

/// <summary>Items in hand, placed things, cooking, the pan stand, the bow, animals, traps, fishing and repairs.</summary>
public class HandsTests
{
    static InventaireBag Bag => InventaireBag.instance;
    static int Count(string key) => Bag.GetItemCount(Assets.Item(key));
    /// <summary>The placed thing's base lies on the ground, whose top is at y = 101.</summary>
    static void OnTheGround(Component placed) => Assert.InRange(placed.GetComponent<Renderer>().bounds.min.y, 100.95f, 101.05f);

    static Play Ready(params string[] keys)
    {
        // haveBagPack is set before any item is added. Each key adds one item, so a repeated key
        // gives a count of two, as mushroom does in the campfire test.
        var play = new Play();
        play.SkipCinematic().AfterIntro();
        Bag.haveBagPack = true;
        foreach (var k in keys) Bag.AddItemToInventory(Assets.Item(k));
        return play;
    }
    /// <summary>Opens the backpack, hovers the item and presses InventoryUse, as a player uses it.</summary>
    static void Use(Play play, string key)
    {
        // Tab toggles the backpack, as DropPan shows by pressing it again to close, so it is
        // pressed only while the backpack is shut.
        if (!Bag.isInventoryOpen) play.Do("key tab");
        var visual = Bag.GetSlot(Bag.itemToSlot[key]).visualItems.Last();
        // R acts on the item under the pointer, so the pointer is moved onto the slot's last
        // visual item and given 0.1 s before the key is pressed.
        play.Do("point " + Play.PointOf(visual.transform.position), "wait 0.1", "key r");
    }

    /// <summary>
    /// Placed things (the sleeping bag as a Tent, the trap) land on the ground within 1.5 of a
    /// point 2 ahead of the player and come back by interacting with them. Held things (torch, bow,
    /// rod) hang from handPlayer and return to the bag with a right click or when another held item
    /// replaces them.
    /// </summary>
    [Fact]
    public void PlacedThingsLieInFrontAndComeBackAndHeldThingsGoBackWithARightClick()
    {
        using var play = Ready("sleepingbag", "trap", "torch", "bow", "fishingrod");
        Use(play, "sleepingbag");
        var bag = Object.FindFirstObjectByType<Tent>();
        Assert.True(Vector3.Distance(bag.transform.position, play.Player.position + play.Player.forward * 2) < 1.5f);
        OnTheGround(bag);
        // Placing uses up the only sleeping bag and closes the backpack.
        Assert.Equal(0, Count("sleepingbag"));
        Assert.False(Bag.isInventoryOpen);
        // With the tent placed, Q moves the player onto its SpawnPoint within 1.1 s and writes
        // saveData.json, whose tents list must now begin with an entry.
        play.Do("key q", "wait 1.1");
        Assert.True(Vector3.Distance(play.Player.position, bag.transform.Find("SpawnPoint").position) < 0.3f);
        Assert.Contains("\"tents\": [\n    {", System.IO.File.ReadAllText(Object.FindAnyObjectByType<SaveManager>().SavePath + "/saveData.json"));
        // Eleven seconds later, interacting with the tent turns it back into one sleeping bag and
        // removes the Tent object.
        play.Do("wait 11");
        play.Interact(bag.gameObject);
        Assert.Equal(1, Count("sleepingbag"));
        Assert.Null(Object.FindFirstObjectByType<Tent>());

        play.Do("turn 500 0");
        Use(play, "trap");
        var trap = Object.FindFirstObjectByType<Trap>();
        OnTheGround(trap);
        play.Interact(trap.gameObject);
        Assert.Equal(1, Count("trap"));

        // The fishing rod is checked only for a MeshRenderer. Taking each item out leaves 0 in the
        // bag, and only the rod turns canFishing on; the right click clears the hand, returns the
        // item and turns canFishing off again.
        foreach (var (key, component) in new[] { ("torch", typeof(Torch)), ("bow", typeof(Bow)), ("fishingrod", typeof(MeshRenderer)) })
        {
            Use(play, key);
            Assert.NotNull(UseItems.instance.currentItemInHand.GetComponent(component));
            Assert.Equal(UseItems.instance.handPlayer, UseItems.instance.currentItemInHand.transform.parent);
            Assert.Equal(0, Count(key));
            Assert.Equal(key == "fishingrod", play.Game.canFishing);
            play.Do("mouse right");
            Assert.Null(UseItems.instance.currentItemInHand);
            Assert.Equal(1, Count(key));
            Assert.False(play.Game.canFishing);
        }

        // Taking the bow while the torch is held returns the torch and stops hotTorch. Taking the
        // rod then returns the bow and turns canFishing on, and 0.1 s later no Torch or Bow object
        // is left in the scene.
        Use(play, "torch");
        Use(play, "bow");
        Assert.Equal(1, Count("torch"));
        Assert.False(UseItems.instance.hotTorch);
        Use(play, "fishingrod");
        Assert.Equal(1, Count("bow"));
        Assert.True(play.Game.canFishing);
        play.Do("wait 0.1");
        Assert.Null(Object.FindFirstObjectByType<Torch>());
        Assert.Null(Object.FindFirstObjectByType<Bow>());
    }

    /// <summary>
    /// Starting from Cold(-50), a lit torch must bring ColdPoints to at least 52 within 3 s, keep
    /// its remaining life when put away, and add nothing once burned out.
    /// </summary>
    [Fact]
    public void ALitTorchWarmsUntilItBurnsOutAndKeepsItsLifeForNextTime()
    {
        using var play = Ready("torch");
        play.Game.Cold(-50);
        Use(play, "torch");
        var torch = UseItems.instance.currentItemInHand.GetComponent<Torch>();
        Assert.InRange(torch.timeLife, 99.9f, 100);
        Assert.NotNull(torch.GetComponentInChildren<Light>());
        play.Do("wait 3");
        Assert.True(play.Game.ColdPoints >= 52);
        play.Do("mouse right");
        // Taking the torch out again keeps the life already used: about 3 s of burning out of 100
        // lands in 95 to 97.5, a range that allows for the waits around it.
        Use(play, "torch");
        torch = UseItems.instance.currentItemInHand.GetComponent<Torch>();
        Assert.InRange(torch.timeLife, 95, 97.5f);
        // With timeLife set to 1, the torch burns out within the 1.5 s wait, hotTorch turns off
        // and ColdPoints then stays the same over 3 s.
        torch.timeLife = 1;
        play.Do("wait 1.5");
        Assert.False(UseItems.instance.hotTorch);
        float cold = play.Game.ColdPoints;
        play.Do("wait 3");
        Assert.Equal(cold, play.Game.ColdPoints);
    }

    /// <summary>
    /// Snowshoes need a pair: using a single snowshoe leaves it in the bag. Only with a second one
    /// does a use take both and show two Snowshoe meshes.
    /// </summary>
    [Fact]
    public void TwoSnowshoesAreWornAndTheWalkIsHalfAgainAsFast()
    {
        using var play = Ready("snowshoes");
        Use(play, "snowshoes");
        Assert.Equal(1, Count("snowshoes"));
        Bag.AddItemToInventory(Assets.Item("snowshoes"));
        Use(play, "snowshoes");
        Assert.Equal(0, Count("snowshoes"));
        Assert.Equal(2, Object.FindObjectsByType<MeshRenderer>(FindObjectsSortMode.None).Count(r => r.name.StartsWith("Snowshoe")));
        play.Do("wait 0.1");
        // Wearing them sets speedMultiplier to 1.5, and the key w 50 walk must then move the
        // player 4.2 to 4.8 along z.
        Assert.Equal(1.5f, play.Find<PlayerController>().speedMultiplier);
        float z = play.Player.position.z;
        play.Do("key w 50");
        Assert.InRange(play.Player.position.z - z, 4.2f, 4.8f);
    }

    /// <summary>
    /// Foods clicked in the menu go into the pot, and Cook makes the first matching recipe or a
    /// suspicious stew. Cook and Reset are both refused while the bag holds ten of the item that
    /// would come back.
    /// </summary>
    [Fact]
    public void ACampfireCooksRecipesInOrderOrSuspiciousStewAndItsMenuOpensAgain()
    {
        using var play = Ready("campfire", "fish", "mushroom", "mushroom", "meat", "can");
        play.Do("turn 530 0");
        Use(play, "campfire");
        var fire = Object.FindFirstObjectByType<Campfire>();
        OnTheGround(fire);
        Assert.NotNull(fire.GetComponentInChildren<ParticleSystem>());
        // E at the fire opens CookingPanel and frees the cursor so the food zones can be clicked.
        play.Do("key e", "wait 0.1");
        Assert.True(Play.Shown("CookingPanel"));
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        var zones = Object.FindFirstObjectByType<InvFood>().GetComponentsInChildren<InvFoodZone>();
        var fishZone = zones.First(z => z.objectToDisplay == Assets.Item("fish"));
        Assert.Equal(2, zones.First(z => z.objectToDisplay == Assets.Item("mushroom")).numberOfFoodOwned);

        // Clicking a food zone moves one of that food from the bag into the pot.
        play.Do("point " + Play.PointOf(fishZone.transform.position), "mouse left");
        Assert.Equal(0, Count("fish"));
        var mushroomZone = zones.First(z => z.objectToDisplay == Assets.Item("mushroom"));
        // After 2 s, every FoodZone in the pot shows its food within 0.3 of the pot's height.
        play.Do("point " + Play.PointOf(mushroomZone.transform.position), "mouse left", "wait 2");
        var pot = fire.GetComponentInChildren<CookingZone>().transform;
        foreach (var food in pot.GetComponentsInChildren<FoodZone>())
            Assert.InRange(food.transform.GetChild(0).position.y, pot.position.y - 0.3f, pot.position.y + 0.3f);
        // With ten fish stews already held, Cook is refused: the count stays 10 and both foods
        // stay in the pot. Once the ten are removed, the same Cook gives one fish stew and marks
        // recipe 0 as discovered.
        for (int i = 0; i < 10; i++) Bag.AddItemToInventory(Assets.Item("fishstew"));
        play.Do("point " + Play.PointOf(GameObject.Find("CookButton").transform.position), "mouse left");
        Assert.Equal(10, Count("fishstew"));
        Assert.Equal(2, pot.GetComponentsInChildren<FoodZone>().Length);
        for (int i = 0; i < 10; i++) Bag.RemoveItemFromInventory(Assets.Item("fishstew"));
        play.Do("point " + Play.PointOf(GameObject.Find("CookButton").transform.position), "mouse left");
        Assert.Equal(1, Count("fishstew"));
        Assert.True(Assets.CookingJournal.IsDiscovered(Assets.Cooking.recipes[0]));

        // One mushroom goes back into the pot and ten more into the bag, so Reset leaves the count
        // at 10 and one food in the pot. With the ten removed, Reset returns the mushroom and
        // empties the pot.
        play.Do("point " + Play.PointOf(mushroomZone.transform.position), "mouse left");
        for (int i = 0; i < 10; i++) Bag.AddItemToInventory(Assets.Item("mushroom"));
        play.Do("point " + Play.PointOf(GameObject.Find("ResetButton").transform.position), "mouse left", "wait 0.1");
        Assert.Equal(10, Count("mushroom"));
        Assert.Single(pot.GetComponentsInChildren<FoodZone>());
        for (int i = 0; i < 10; i++) Bag.RemoveItemFromInventory(Assets.Item("mushroom"));
        play.Do("point " + Play.PointOf(GameObject.Find("ResetButton").transform.position), "mouse left");
        Assert.Equal(1, Count("mushroom"));
        Assert.Empty(pot.GetComponentsInChildren<FoodZone>());

        // Can and meat together make no recipe here, so Cook gives a suspicious stew.
        play.Do("point " + Play.PointOf(zones.First(z => z.objectToDisplay == Assets.Item("can")).transform.position), "mouse left");
        play.Do("point " + Play.PointOf(zones.First(z => z.objectToDisplay == Assets.Item("meat")).transform.position), "mouse left");
        play.Do("point " + Play.PointOf(GameObject.Find("CookButton").transform.position), "mouse left");
        Assert.Equal(1, Count("suspiciousstew"));

        play.Do("key escape", "wait 0.1");
        Assert.False(Play.Shown("CookingPanel"));
        play.Do("key escape", "key e", "wait 0.1");
        Assert.True(Play.Shown("CookingPanel"));

        // J opens the journal, and its recipe tab shows the page of the recipe discovered above,
        // titled Fish stew.
        play.Do("key escape", "key escape", "key j", "click RecipeTab");
        Assert.Contains("text CookingPage(Clone)/Title: \"Fish stew\"", play.Screen);
    }

    /// <summary>Drags the frying pan out of the backpack into the world and returns the pan lying there.</summary>
    static GameObject DropPan(Play play)
    {
        // The left button is held on the slot's last visual item, the pointer is moved onto
        // Outside and the button is released 0.1 s later, which drops the pan; the closing tab
        // shuts the backpack. Single fails unless exactly one frying pan lies in the world.
        play.Do("key tab");
        var visual = Bag.GetSlot(Bag.itemToSlot["fryingpan"]).visualItems.Last();
        play.Do("point " + Play.PointOf(visual.transform.position), "mouse left down",
            "point " + Play.PointOf(GameObject.Find("Outside").transform.position), "wait 0.1", "mouse left up", "key tab");
        Assert.Equal(0, Count("fryingpan"));
        return Object.FindObjectsByType<ItemInWorld>(FindObjectsSortMode.None).Single(i => i.getData().name == "fryingpan").gameObject;
    }

    /// <summary>
    /// The pan is picked up, hung on PanStand as a child ItemInWorld and taken back with the next
    /// E. It is then dropped and picked up from the ground, and after a save and load it lies in
    /// the world again and can be picked up there.
    /// </summary>
    [Fact]
    public void ThePanGoesOnTheStandComesBackWithTheNextPressAndIsTakenAgainFromTheGroundAndAfterALoad()
    {
        using var play = Ready();
        play.Interact("fryingpan");
        Assert.Equal(1, Count("fryingpan"));
        play.Interact("PanStand");
        Assert.Equal(0, Count("fryingpan"));
        var stand = GameObject.Find("PanStand").transform;
        Assert.NotNull(stand.GetComponentsInChildren<ItemInWorld>().FirstOrDefault());
        // Replace removes the PanStand/ prefix, so the line reads text Prompt: whether or not the
        // prompt sits under PanStand.
        Assert.Contains("text Prompt: \"[E] Take the frying pan\"", play.Screen.Replace("PanStand/", ""));
        play.Do("key e");
        Assert.Equal(1, Count("fryingpan"));
        Assert.Empty(stand.GetComponentsInChildren<ItemInWorld>());
        Assert.Contains("\"[E] Put the frying pan\"", play.Screen);

        play.Interact(DropPan(play));
        Assert.Equal(1, Count("fryingpan"));
        DropPan(play);
        Object.FindAnyObjectByType<SaveManager>().Save();
        // The second Play on the same folder loads the save. After 0.2 s, looking at the pan's
        // centre shows its pick-up prompt, and E puts it back in the bag.
        using var again = new Play(folder: play.Folder);
        again.SkipCinematic().Do("wait 0.2");
        var pan = Object.FindObjectsByType<ItemInWorld>(FindObjectsSortMode.None).Single(i => i.getData().name == "fryingpan").gameObject;
        again.LookAt(pan.GetComponent<Renderer>().bounds.center);
        Assert.Contains("\"[E] Pick up Frying pan\"", again.Screen);
        again.Do("key e");
        Assert.Equal(1, Count("fryingpan"));
    }

    /// <summary>
    /// Drawing the bow zooms the camera, plays BowDrawn and hides the bow mesh. The arrow kills the
    /// wolf, which leaves two meat, and the Hunter thought follows; with no arrows left, a click
    /// brings the NoArrows thought.
    /// </summary>
    [Fact]
    public void TheBowDrawsShootsAnArrowThatKillsAnAnimalAndShowsAgain()
    {
        using var play = Ready("bow", "arrow");
        Use(play, "bow");
        var bow = UseItems.instance.currentItemInHand;
        var wolf = GameObject.Find("Wolf");
        // The wolf's EntityInWorld is turned off and its path reset so it stays where it is put, 6
        // ahead of and 0.55 below the player, in the line of the shot.
        wolf.GetComponent<EntityInWorld>().enabled = false;
        wolf.GetComponent<UnityEngine.AI.NavMeshAgent>().ResetPath();
        wolf.transform.position = play.Player.position + new Vector3(0, -0.55f, 6);
        play.LookAt(wolf.transform.position);
        float fov = Camera.main.fieldOfView;
        play.Do("mouse left down", "wait 1.2");
        Assert.True(Camera.main.fieldOfView < fov);
        Assert.True(GameObject.Find("BowCursor").transform.GetChild(1).GetComponent<RectTransform>().anchoredPosition.x < 4000);
        Assert.Contains(RuntimeManager.Instances, i => i.path.EndsWith("BowDrawn") && i.state == FMOD.Studio.PLAYBACK_STATE.PLAYING);
        Assert.False(bow.GetComponent<MeshRenderer>().enabled);
        // Releasing fires the only arrow; 1 s later the wolf is destroyed and the bow mesh shows
        // again.
        play.Do("mouse left up", "wait 1");
        Assert.Equal(0, Count("arrow"));
        Assert.True(wolf == null);
        Assert.Equal(2, Object.FindObjectsByType<ItemInWorld>(FindObjectsSortMode.None).Count(i => i.getData().name == "meat"));
        Assert.True(bow.GetComponent<MeshRenderer>().enabled);
        play.Do("wait 3");
        Assert.Contains(play.Said, Assets.Thoughts.lines.First(l => l.condition == DialogueCondition.Hunter).text);

        play.Do("mouse left", "wait 5");
        Assert.Contains(play.Said, Assets.Thoughts.lines.First(l => l.condition == DialogueCondition.NoArrows).text);
    }

    /// <summary>
    /// The shot is aimed 1 up and 5 toward -z from the Chalet's position. Two seconds after a held
    /// click of 25, the arrow must be kinematic and parented, so it stuck in what it hit.
    /// </summary>
    [Fact]
    public void AnArrowSticksInWhatItHits()
    {
        using var play = Ready("bow", "arrow");
        Use(play, "bow");
        play.LookAt(GameObject.Find("Chalet").transform.position + new Vector3(0, 1, -5));
        play.Do("mouse left 25", "wait 2");
        var arrow = Object.FindFirstObjectByType<Arrow>();
        Assert.True(arrow.GetComponent<Rigidbody>().isKinematic);
        Assert.NotNull(arrow.transform.parent);
    }

    /// <summary>
    /// The rabbit is put 3 beside the player and the wolf 10 behind it, facing +z. After 4 s the
    /// rabbit has fled past 6 and the wolf has come within 8, and 10 s more fill RabbitSpawner up
    /// to 5 children.
    /// </summary>
    [Fact]
    public void AnimalsFleeOrChaseByTheirDataAndTheSpawnerFillsItsArea()
    {
        using var play = Ready();
        var rabbit = GameObject.Find("Rabbit").transform;
        var wolf = GameObject.Find("Wolf").transform;
        rabbit.position = play.Player.position + new Vector3(3, -0.8f, 0);
        wolf.position = play.Player.position + new Vector3(0, -0.55f, -10);
        wolf.rotation = Quaternion.identity;
        play.Do("wait 4");
        Assert.True(Vector3.Distance(rabbit.position, play.Player.position) > 6);
        Assert.True(Vector3.Distance(wolf.position, play.Player.position) < 8);
        play.Do("wait 10");
        Assert.Equal(5, GameObject.Find("RabbitSpawner").transform.childCount);
    }

    /// <summary>Runs one of an animal's own AI steps (Wait, Search) now.</summary>
    static void Step(EntityInWorld animal, string step) =>
        typeof(EntityInWorld).GetMethod(step, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(animal, null);

    [Fact]
    public void ATrapPlacedNearTheRabbitsLuresOneHoldsAndKillsItAndIsGone()
    {
        using var play = Ready("trap");
        play.Do("turn 529.4 0", "key w 500", "turn 529.4 0", "key w 433");
        Use(play, "trap");
        var trap = Object.FindFirstObjectByType<Trap>();
        Vector3 at = trap.transform.position;
        play.Do("turn 1058.8 0", "key w 400");
        // Where a rabbit stops and which way it looks is chance: the one nearest the trap stops 9.5 m
        // before it, facing it. Its walks are shorter than that, so it stops once more on its way.
        var rabbits = Object.FindObjectsByType<EntityInWorld>(FindObjectsSortMode.None).Where(e => e.getData() == Assets.Rabbit).ToList();
        var rabbit = rabbits.OrderBy(r => Vector3.Distance(r.transform.position, at)).First();
        // Warped 9.5 along +x from the trap and turned to look along -x, the rabbit faces the
        // trap, so one Wait step must find it and store its position in trapFound.
        rabbit.GetComponent<UnityEngine.AI.NavMeshAgent>().Warp(new Vector3(at.x + 9.5f, rabbit.transform.position.y, at.z));
        rabbit.transform.rotation = Quaternion.LookRotation(-Vector3.right);
        Step(rabbit, "Wait");
        Assert.Equal(at, (Vector3)rabbit.Get("trapFound"));
        // Waits in 0.1 s steps, at most 300 of them (30 s), until the trap is destroyed. Unity's
        // == null is true for destroyed objects, so the checks show that exactly one rabbit is
        // gone and meat lies within 2 of the trap.
        for (int s = 0; s < 300 && trap != null; s++) play.Do("wait 0.1");
        Assert.True(trap == null);
        Assert.True(rabbit == null);
        Assert.Equal(rabbits.Count - 1, rabbits.Count(r => r != null));
        Assert.Contains(Object.FindObjectsByType<ItemInWorld>(FindObjectsSortMode.None), i => i.getData().name == "meat" && Vector3.Distance(i.transform.position, at) < 2);
    }

    /// <summary>
    /// A trap at (0, 101.5, -60) with the wolf put on it leaves both alive after 2 s. Each animal
    /// is then put at z -64 facing +z, 4 short of the trap and looking at it, and its Search step
    /// is run; only the rabbit stores the trap's position in trapFound.
    /// </summary>
    [Fact]
    public void AnimalsAreLuredOnlyByTrapsThatWouldHoldThem()
    {
        using var play = Ready();
        var trap = Object.Instantiate(Assets.TrapPrefab, new Vector3(0, 101.5f, -60), Quaternion.identity).GetComponentInChildren<Trap>();
        var wolf = GameObject.Find("Wolf");
        wolf.transform.position = trap.transform.position;
        play.Do("wait 2");
        Assert.True(wolf != null && trap != null);
        foreach (var (name, lured) in new[] { ("Rabbit", true), ("Wolf", false) })
        {
            var animal = GameObject.Find(name);
            animal.transform.position = new Vector3(0, 101.3f, -64);
            animal.transform.rotation = Quaternion.identity;
            var entity = animal.GetComponent<EntityInWorld>();
            Step(entity, "Search");
            Assert.Equal(lured, (Vector3)entity.Get("trapFound") == trap.transform.position);
        }
    }

    /// <summary>
    /// With the rod in hand, E at this spot opens FishingUI; without it nothing shows, as the first
    /// check of the fishing test finds.
    /// </summary>
    static void Fish(Play play)
    {
        play.Player.position = new Vector3(15, 102.05f, 11);
        play.Do("wait 0.2", "key e");
    }

    [Fact]
    public void FishingWinsByReelingAndLosesWhenTheLineIsTooLooseOrTooTight()
    {
        using var play = Ready("fishingrod");
        Fish(play);
        Assert.False(Play.Shown("FishingUI"));
        Use(play, "fishingrod");
        Fish(play);
        Assert.True(Play.Shown("FishingUI"));
        // Holding the left button for 520 reels the fish in: one fish in the bag, FishingUI closed
        // and the Fishing thought within 5 s.
        play.Do("mouse left 520", "wait 0.1");
        Assert.Equal(1, Count("fish"));
        Assert.False(Play.Shown("FishingUI"));
        play.Do("wait 5");
        Assert.Contains(play.Said, Assets.Thoughts.lines.First(l => l.condition == DialogueCondition.Fishing).text);

        // FindObjectsInactive.Include finds the mini game while its object is hidden between
        // rounds. A tensionRelease of 50 with no button held loses within 8 s with the
        // FailedFishing thought. With it back at 1, plus a fishStrenght of 60 and a
        // fishPullingChance of 1, holding the button for 300 also loses, so the fish count stays 1
        // through both rounds.
        var game = Object.FindObjectsByType<FishMiniGame>(FindObjectsInactive.Include, FindObjectsSortMode.None)[0];
        game.tensionRelease = 50;
        Fish(play);
        play.Do("wait 8");
        Assert.False(Play.Shown("FishingUI"));
        Assert.Equal(1, Count("fish"));
        Assert.Contains(play.Said, Assets.Thoughts.lines.First(l => l.condition == DialogueCondition.FailedFishing).text);

        game.tensionRelease = 1;
        game.Set("fishStrenght", 60f).Set("fishPullingChance", 1f);
        Fish(play);
        play.Do("mouse left 300");
        Assert.False(Play.Shown("FishingUI"));
        Assert.Equal(1, Count("fish"));
    }

    /// <summary>
    /// At the RadioStation, E with no radio only brings the ReapairedItem thought. With a radio in
    /// the bag, E uses it, shows Part_radio and logs the ReaparedRadio story dialogue, and a saved
    /// and reloaded game shows Part_radio but not Part_rope.
    /// </summary>
    [Fact]
    public void RepairsTakeTheNextPartFromTheBackpackAndTheirProgressIsSaved()
    {
        using var play = Ready();
        play.Player.position = new Vector3(-10, 102.05f, 8);
        play.Do("wait 0.2");
        Assert.Contains("text RadioStation/RepairPrompt: \"[E] Repair\"", play.Screen);
        play.Do("key e", "wait 0.1");
        Assert.Contains(play.Said, Assets.Thoughts.lines.First(l => l.condition == DialogueCondition.ReapairedItem).text);
        Assert.False(Play.Shown("Part_radio"));

        Bag.AddItemToInventory(Assets.Item("radio"));
        play.Do("wait 5", "key e", "wait 0.1");
        Assert.Contains("object Part_radio at", play.Screen);
        Assert.Equal(0, Count("radio"));
        Assert.DoesNotContain(Bag.itemsInInventory, i => i.name == "radio");
        Assert.Contains("Log: ShowStoryDialogue called with event: ReaparedRadio", play.Log);

        Object.FindAnyObjectByType<SaveManager>().Save();
        // The save in play.Slot(5) must no longer hold the radio as an item.
        Assert.DoesNotContain("\"Item1\": \"radio\"", System.IO.File.ReadAllText(System.IO.Path.Combine(play.Slot(5), "saveData.json")));
        using var again = new Play(folder: play.Folder);
        again.SkipCinematic();
        Assert.True(Play.Shown("Part_radio"));
        Assert.False(Play.Shown("Part_rope"));
    }
}
