using System;
using System.Collections.Generic;
using System.Linq;
using FMODUnity;
using TMPro;
using UnityEngine;
using static Build;

/// <summary>
/// The game's assets that a Unity project keeps in files: items, the FMOD event list and its lists,
/// the AudioManager prefab, dialogue lines and emotion effects. Registered in the Resources registry
/// under the paths the scripts load, and shared by the scenes.
/// </summary>
public static class Assets
{
    public static ItemDatabase Items;
    public static ConditionalDialogue Thoughts;
    public static List<EmotionEffect> Effects;
    public static StoryJournal StoryJournal;
    public static GameObject TentPrefab, CraftItemPrefab, JournalPagePrefab, CookingPagePrefab, StoryPagePrefab;
    public static readonly Dictionary<string, FmodEventSO> EventLists = new Dictionary<string, FmodEventSO>();
    public static GameObject TorchPrefab, TorchLightPrefab, BowPrefab, CampfirePrefab, FirePrefab, FishingRodPrefab, TrapPrefab, SnowshoePrefab, FoodZonePrefab;
    public static GameObject RabbitPrefab, WolfPrefab;
    public static EntityData Rabbit, Wolf;
    public static TerrainData Hills;
    public static List<NatureAsset> NatureRules;
    public static CookingDatabaseSO Cooking;
    public static CookingJournal CookingJournal;
    public static List<CraftRecipe> Recipes;
    public static Craft_Journal CraftJournal;

    /// <summary>(key, display name, type) of every item; the key is the asset name the scripts look up.</summary>
    public static readonly (string key, string name, ItemType type)[] ItemTable =
    {
        ("antenna", "Antenna", ItemType.CRAFT), ("bottle", "Bottle", ItemType.DRINK), ("campfire", "Campfire", ItemType.USE),
        ("can", "Can", ItemType.FOOD), ("clothe", "Clothe", ItemType.CRAFT), ("fiber", "Fiber", ItemType.CRAFT),
        ("fish", "Fish", ItemType.FOOD), ("fishingrod", "Fishing rod", ItemType.USE), ("mushroom", "Mushroom", ItemType.FOOD),
        ("fryingpan", "Frying pan", ItemType.CRAFT), ("matches", "Matches", ItemType.CRAFT), ("radio", "Radio", ItemType.CRAFT),
        ("camping_stove", "Camping stove", ItemType.CRAFT), ("rope", "Rope", ItemType.CRAFT), ("sleepingbag", "Sleeping bag", ItemType.USE),
        ("snowshoes", "Snow shoes", ItemType.USE), ("stick", "Stick", ItemType.CRAFT), ("stone", "Stone", ItemType.CRAFT),
        ("torch", "Torch", ItemType.USE), ("trap", "Trap", ItemType.USE), ("bow", "Bow", ItemType.USE), ("arrow", "Arrow", ItemType.CRAFT),
        ("berry", "Berry", ItemType.FOOD), ("cerealbar", "Cereal bar", ItemType.FOOD), ("bagofsoup", "Bag of soup", ItemType.FOOD),
        ("meat", "Meat", ItemType.FOOD), ("suspiciousstew", "Suspicious stew", ItemType.FOOD), ("survivalstew", "Survival stew", ItemType.FOOD),
        ("fishstew", "Fish stew", ItemType.FOOD), ("mushroomstew", "Mushroom stew", ItemType.FOOD), ("berrycompote", "Berry compote", ItemType.FOOD),
        ("meatstew", "Meat stew", ItemType.FOOD), ("nourishingstew", "Nourishing stew", ItemType.FOOD), ("herbalinfusion", "Herbal infusion", ItemType.FOOD),
        ("bagpack", "Backpack", ItemType.USE), ("tent", "Tent", ItemType.USE),
    };

    /// <summary>The project's FMOD events: list asset name, one-shot or instance, path, length in seconds (0 plays until stopped).</summary>
    static readonly (string list, bool oneShot, string path, float length)[] EventTable =
    {
        ("AmbianceEvents", false, "event:/Ambiance/Wind2D_Ambiance", 0),
        ("VoicelinesEvents", false, "event:/SFX/Voicelines/@VoicelinesMultEvent", 4),
        ("InterfaceEvents", true, "event:/Interface/Click_Interface", 0.5f),
        ("ItemsEvents", false, "event:/SFX/Items/BowDrawn", 0),
        ("ItemsEvents", true, "event:/SFX/Items/BowRelease", 1),
        ("ItemsEvents", true, "event:/SFX/Items/ItemDropPH", 1),
        ("InventoryEvents", true, "event:/SFX/Inventory/InventoryOpen", 1),
        ("InventoryEvents", true, "event:/SFX/Inventory/InventoryClose", 1),
        ("InventoryEvents", true, "event:/SFX/Inventory/CraftSuccess", 1),
        ("InventoryEvents", true, "event:/SFX/Inventory/CraftFailure", 1),
        ("PlayerEvents", false, "event:/SFX/Player/WalkSnow", 0),
        ("PlayerEvents", false, "event:/SFX/Player/RunSnow", 0),
        ("PlayerEvents", false, "event:/SFX/Player/OutOfBreathEvent", 3),
        ("PlayerEvents", false, "event:/SFX/Player/Hungry", 0),
        ("PlayerEvents", true, "event:/SFX/Player/EatPlaceholder", 1),
        ("PlayerEvents", true, "event:/SFX/Player/DrinkPlaceholder", 1),
        ("MusicEvents", false, "event:/Music/MainMenuTheme", 0),
        ("FishingEvents", false, "event:/SFX/Fishing/FishingEvent", 0),
        ("AmbianceEvents", true, "event:/SFX/World/Crow_SFX", 1),
        ("AmbianceEvents", false, "event:/Ambiance/Stream_Ambiance", 0),
    };
    public static readonly Dictionary<string, EventReference> Events = new Dictionary<string, EventReference>();

    public static void Register()
    {
        // Layer collision matrix: the cooking tray and what it shows touch nothing.
        for (int l = 0; l < 32; l++) Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Cooking"), l);
        RegisterItems();
        RegisterAudio();
        RegisterDialogue();
        RegisterPrefabs();
        RegisterRecipes();
        RegisterHandsAndPlacedThings();
        RegisterCooking();
        RegisterAnimals();
        RegisterNature();
    }

    /// <summary>A flat square grid mesh of the given size, centred on the origin, with cells x cells quads.</summary>
    public static Mesh Grid(float size, int cells)
    {
        var v = new List<Vector3>(); var t = new List<int>();
        for (int z = 0; z <= cells; z++)
            for (int x = 0; x <= cells; x++) v.Add(new Vector3(x * size / cells - size / 2, 0, z * size / cells - size / 2));
        for (int z = 0; z < cells; z++)
            for (int x = 0; x < cells; x++)
            {
                int i = z * (cells + 1) + x;
                t.AddRange(new[] { i, i + cells + 1, i + 1, i + 1, i + cells + 1, i + cells + 2 });
            }
        var m = new Mesh { name = "Grid" };
        m.SetVertices(v); m.SetTriangles(t, 0);
        return m;
    }

    static void RegisterNature()
    {
        Hills = new TerrainData { size = new Vector3(100, 6, 100), heightmapResolution = 17 };
        var h = new float[17, 17];
        for (int y = 0; y < 17; y++) for (int x = 0; x < 17; x++) h[y, x] = x >= 12 ? 0.9f : 0.05f * Mathf.Sin(x * 0.8f) * Mathf.Cos(y * 0.6f) + 0.05f;
        Hills.SetHeights(0, 0, h);
        var a = new float[16, 16, 4];
        for (int y = 0; y < 16; y++) for (int x = 0; x < 16; x++) { a[y, x, x * 4 / 16] = 1; }
        Hills.SetAlphamaps(0, 0, a);
        NatureAsset Rule(string name, float density, float maxSlope)
        {
            var asset = Asset<NatureAsset>(name);
            asset.prefab = Engine.Prefab(name, go => { go.AddComponent<MeshFilter>().sharedMesh = Cube; go.AddComponent<MeshRenderer>().sharedMaterial = Mat(name); });
            asset.density = density; asset.maxSlope = maxSlope;
            return asset;
        }
        NatureRules = new List<NatureAsset> { Rule("Pine", 4, 30), Rule("Bush", 2, 60) };
    }

    /// <summary>A prefab whose box (mesh and collider) has the given size around the given centre from its pivot.</summary>
    static GameObject Shape(string name, Vector3 size, Vector3 center, Action<GameObject> more = null) => Engine.Prefab(name, go =>
    {
        go.AddComponent<MeshFilter>().sharedMesh = Block(size, center);
        go.AddComponent<MeshRenderer>().sharedMaterial = Mat(name);
        var box = go.AddComponent<BoxCollider>();
        box.size = size; box.center = center;
        go.transform.localScale = Vector3.one;
        more?.Invoke(go);
    });
    /// <summary>A placed thing the player takes back into the backpack with the key of its G_Interract action.</summary>
    static void Placed(GameObject go, string key, bool onA)
    {
        var placed = go.AddComponent<PlacedItems>();
        placed.itemData = placed.returnItemData = Item(key);
        Prompt(go.transform, "Prompt", 1.5f);
        if (onA)
        {
            var g = Interactable(go, null, null, null);
            var a1 = new InteractionData { text = "[Q] Pick up " + Item(key).nameItem, onInteract = new UnityEngine.Events.UnityEvent() };
            a1.onInteract.AddPersistentListener(placed, nameof(PlacedItems.Pickup));
            g.Set("LogoTextActionA1", a1);
        }
        else Interactable(go, "[E] Pick up " + Item(key).nameItem, placed, nameof(PlacedItems.Pickup));
    }

    static void RegisterHandsAndPlacedThings()
    {
        Placed(TentPrefab, "sleepingbag", false);
        TorchLightPrefab = Engine.Prefab("TorchLight", go => { var l = go.AddComponent<Light>(); l.intensity = 2; l.color = new Color(1, 0.6f, 0.2f); });
        TorchPrefab = Shape("Torch", Vector3.one * 0.1f, Vector3.zero, go => go.AddComponent<Torch>());
        BowPrefab = Shape("BowInHand", Vector3.one * 0.1f, Vector3.zero, go => go.AddComponent<Bow>().thoughtsDialogue = Thoughts);
        FishingRodPrefab = Shape("FishingRod", Vector3.one * 0.1f, Vector3.zero);
        SnowshoePrefab = Shape("Snowshoe", Vector3.one * 0.1f, Vector3.zero);
        FirePrefab = Engine.Prefab("Fire", go => go.AddComponent<ParticleSystem>());
        FoodZonePrefab = Engine.Prefab("FoodZone", go => go.AddComponent<FoodZone>());
        // UseItems places the trap and the sleeping bag 1.1 above the ground: their pivot is that high above their base.
        TrapPrefab = Shape("TrapPlaced", new Vector3(1, 0.3f, 1), new Vector3(0, -0.95f, 0), go =>
        {
            // The jaws reach the agents' stopping distance (3) around the bait.
            var jaws = go.AddComponent<BoxCollider>();
            jaws.isTrigger = true; jaws.size = new Vector3(7, 2, 7); jaws.center = new Vector3(0, -1.1f, 0);
            var trap = go.AddComponent<Trap>();
            trap.acceptableSize = EntitySize.Medium;
            trap.trapDelay = 1;
            Placed(go, "trap", false);
        });
        CampfirePrefab = Shape("CampfirePlaced", new Vector3(1, 0.4f, 1), new Vector3(0, 0.2f, 0), go =>
        {
            var pot = Go("Pot", go.transform, new Vector3(0, 0.5f, 0));
            var zone = pot.AddComponent<CookingZone>();
            zone.Set("zonePrefab", FoodZonePrefab);
            go.AddComponent<Campfire>().Set("cookingZone", zone);
            Placed(go, "campfire", true);
        });
    }

    /// <summary>(name, result, ingredients) of the cooking recipes, in the order the pot tries them.</summary>
    static readonly (string name, string result, string[] ingredients)[] CookingTable =
    {
        ("Fish stew", "fishstew", new[] { "fish", "mushroom" }),
        ("Mushroom stew", "mushroomstew", new[] { "mushroom", "mushroom" }),
        ("Berry compote", "berrycompote", new[] { "berry", "berry" }),
        ("Meat stew", "meatstew", new[] { "meat", "mushroom" }),
        ("Nourishing stew", "nourishingstew", new[] { "meat", "fish", "mushroom" }),
        ("Survival stew", "survivalstew", new[] { "can", "bagofsoup" }),
        ("Herbal infusion", "herbalinfusion", new[] { "berry", "mushroom" }),
    };

    static void RegisterCooking()
    {
        for (int n = 0; n <= 8; n++) Resources.Register("Numbers/" + n, Sprite("Number" + n));
        CookingJournal = Asset<CookingJournal>("CookingJournal");
        Cooking = Asset<CookingDatabaseSO>("CookingDatabase");
        foreach (var (name, result, ingredients) in CookingTable)
        {
            var r = Asset<RecipeSO>(name);
            r.recipeName = name;
            r.description = "Cook " + string.Join(" and ", ingredients) + " over a fire.";
            r.illustration = Sprite(name);
            r.result = Item(result);
            r.ingredients = ingredients.Select(k => new CraftIngredient { item = Item(k), quantity = 1, icon = Item(k).spriteItem }).ToList();
            JsonUtility.FromJsonOverwrite($"{{\"recipeID\":\"{Guid("cooking:" + name)}\"}}", r);
            Cooking.recipes.Add(r);
        }
        var slotPrefab = ((JournalPageUI)JournalPagePrefab.GetComponent<JournalPageUI>()).ingredientSlotPrefab;
        CookingPagePrefab = Engine.Prefab("CookingPage", go =>
        {
            go.AddComponent<RectTransform>();
            var page = go.AddComponent<CookingPageUI>();
            page.Set("titleText", Text("Title", go.transform)).Set("descriptionText", Text("Description", go.transform))
                .Set("illustrationImage", Image("Illustration", go.transform)).Set("ingredientContainer", UI("Ingredients", go.transform).transform)
                .Set("ingredientSlotPrefab", slotPrefab);
        });
    }

    static EntityData Animal(string name, bool passive, bool afraid, EntitySize size, float speed, float dist, int loot)
    {
        var d = Asset<EntityData>(name);
        d.nameEntity = name; d.isPassive = passive; d.isAfraidPlayer = afraid; d.size = size; d.speed = speed; d.distFromPlayer = dist;
        d.wanderRadius = 8; d.minActionTime = 2; d.maxActionTime = 4; d.timeIdle = 1;
        d.loot = new List<EntityData.LootEntry> { new EntityData.LootEntry { nbOfItem = loot, percent = 100, prefab = Item("meat").WorldPrefab } };
        d.nbOfLootPerKill = 1;
        return d;
    }
    static GameObject AnimalPrefab(EntityData data, float size) => Engine.Prefab(data.name, go =>
    {
        go.AddComponent<MeshFilter>().sharedMesh = Cube;
        go.AddComponent<MeshRenderer>().sharedMaterial = Mat(data.name);
        go.transform.localScale = Vector3.one * size;
        var box = go.AddComponent<BoxCollider>();
        box.isTrigger = true;
        var rb = go.AddComponent<Rigidbody>();
        rb.isKinematic = true; rb.useGravity = false;
        go.AddComponent<UnityEngine.AI.NavMeshAgent>().baseOffset = size / 2;
        go.AddComponent<Animator>();
        go.AddComponent<EntityInWorld>().Set("entityData", data);
        JsonUtility.FromJsonOverwrite($"{{\"worldPrefab\":{{\"instanceID\":{go.GetInstanceID()}}}}}", data);
    });

    static void RegisterAnimals()
    {
        Rabbit = Animal("Rabbit", true, true, EntitySize.Small, 3, 6, 1);
        // Rabbits roam and look for traps a little further than the wolf.
        Rabbit.wanderRadius = 10;
        Wolf = Animal("Wolf", false, false, EntitySize.Large, 4, 15, 2);
        RabbitPrefab = AnimalPrefab(Rabbit, 0.4f);
        WolfPrefab = AnimalPrefab(Wolf, 0.9f);
    }

    /// <summary>(name, result, ingredients) of the craft recipes; Arrow and Bow have the same ingredient counts.</summary>
    static readonly (string name, string result, (string item, int qty)[] ingredients)[] RecipeTable =
    {
        ("Torch", "torch", new[] { ("stick", 1), ("clothe", 1) }),
        ("Rope", "rope", new[] { ("fiber", 3) }),
        ("Arrow", "arrow", new[] { ("stick", 1), ("stone", 1) }),
        ("Bow", "bow", new[] { ("stick", 1), ("rope", 1) }),
        ("Trap", "trap", new[] { ("stick", 2), ("rope", 1) }),
        ("Campfire", "campfire", new[] { ("stick", 2), ("stone", 2) }),
        ("Fishing rod", "fishingrod", new[] { ("stick", 1), ("rope", 1), ("fiber", 1) }),
        ("Snow shoes", "snowshoes", new[] { ("stick", 2), ("rope", 2) }),
    };

    static void RegisterRecipes()
    {
        CraftJournal = Asset<Craft_Journal>("CraftJournal");
        Recipes = new List<CraftRecipe>();
        foreach (var (name, result, ingredients) in RecipeTable)
        {
            var r = Asset<CraftRecipe>(name);
            r.displayName = name;
            r.description = "Craft a " + name.ToLower() + ".";
            r.illustration = Sprite(name);
            r.result = Item(result);
            r.ingredients = ingredients.Select(i => new CraftIngredient { item = Item(i.item), quantity = i.qty, icon = Item(i.item).spriteItem }).ToList();
            JsonUtility.FromJsonOverwrite($"{{\"recipeID\":\"{Guid("recipe:" + name)}\"}}", r);
            Recipes.Add(r);
        }
        CraftItemPrefab = Engine.Prefab("CraftItem", go => { go.AddComponent<MeshFilter>(); go.AddComponent<MeshRenderer>(); });
        var slotPrefab = Engine.Prefab("IngredientSlot", go =>
        {
            go.AddComponent<RectTransform>();
            var slot = go.AddComponent<IngredientSlotUI>();
            slot.icon = Image("Icon", go.transform);
            slot.quantityText = Text("Quantity", go.transform);
        });
        StoryPagePrefab = Engine.Prefab("StoryPage", go =>
        {
            go.AddComponent<RectTransform>();
            go.AddComponent<StoryPageUI>().Set("titleText", Text("Title", go.transform)).Set("contentText", Text("Content", go.transform));
        });
        JournalPagePrefab = Engine.Prefab("JournalPage", go =>
        {
            go.AddComponent<RectTransform>();
            var page = go.AddComponent<JournalPageUI>();
            page.titleText = Text("Title", go.transform);
            page.descriptionText = Text("Description", go.transform);
            page.illustrationImage = Image("Illustration", go.transform);
            page.ingredientContainer = UI("Ingredients", go.transform).transform;
            page.ingredientSlotPrefab = slotPrefab;
        });
    }

    /// <summary>The look-and-press prompt under an interactable object: a TextLookAt with its 3D text.</summary>
    public static GameObject Prompt(Transform parent, string name, float height)
    {
        var prompt = Go(name, parent, new Vector3(0, height, 0));
        prompt.AddComponent<TextMeshPro>();
        prompt.AddComponent<TextLookAt>();
        return prompt;
    }
    /// <summary>G_Interract with its four actions as a scene holds them; E1 and E2 get their text and persistent listener.</summary>
    public static G_Interract Interactable(GameObject go, string e1Text, UnityEngine.Object e1Target, string e1Method,
        string e2Text = null, UnityEngine.Object e2Target = null, string e2Method = null)
    {
        InteractionData Data(string text, UnityEngine.Object target, string method)
        {
            var d = new InteractionData { text = text, onInteract = new UnityEngine.Events.UnityEvent() };
            if (target != null) d.onInteract.AddPersistentListener(target, method);
            return d;
        }
        var g = go.AddComponent<G_Interract>();
        g.Set("LogoTextActionE1", Data(e1Text, e1Target, e1Method)).Set("LogoTextActionE2", Data(e2Text, e2Target, e2Method))
         .Set("LogoTextActionA1", Data(null, null, null)).Set("LogoTextActionA2", Data(null, null, null));
        return g;
    }

    /// <summary>An item lying in the world: its mesh, a solid collider, ItemInWorld and a pick-up prompt (E).</summary>
    static GameObject WorldItem(ItemData item)
    {
        return Engine.Prefab(item.name, go =>
        {
            go.AddComponent<MeshFilter>().sharedMesh = Cube;
            go.AddComponent<MeshRenderer>().sharedMaterial = item.materialItem;
            go.AddComponent<BoxCollider>();
            go.transform.localScale = Vector3.one * 0.25f;
            go.AddComponent<ItemInWorld>().Set("itemData", item);
            var interact = PickUpOnE(go, item);
            if (item.name == "bagpack")
                ((InteractionData)interact.Get("LogoTextActionE1")).onInteract.AddPersistentListener(go.AddComponent<BackpackPickUp>(), nameof(BackpackPickUp.PickUp));
            if (item.name == "bow") go.AddComponent<Bow>().thoughtsDialogue = Thoughts;
            if (item.name == "arrow")
            {
                go.AddComponent<Rigidbody>();
                go.AddComponent<Arrow>().thoughtsDialogue = Thoughts;
            }
        });
    }

    static void RegisterPrefabs()
    {
        Resources.Register("M_Inline", Mat("M_Inline"));
        Resources.Register("NoneSprite", Sprite("NoneSprite"));
        foreach (var item in Items.Items)
            JsonUtility.FromJsonOverwrite($"{{\"worldPrefab\":{{\"instanceID\":{WorldItem(item).GetInstanceID()}}}}}", item);

        TentPrefab = Shape("Tent", new Vector3(2, 0.3f, 1), new Vector3(0, -0.95f, 0), go =>
        {
            go.AddComponent<Tent>();
            Scenes.SleepPlace(go, new Vector3(4, 3, 4));
        });
    }

    static void RegisterItems()
    {
        Items = Asset<ItemDatabase>("ItemDatabase");
        foreach (var (key, display, type) in ItemTable)
        {
            var item = Asset<ItemData>(key);
            item.nameItem = display;
            item.type = type;
            item.meshItem = SmallCube;
            item.materialItem = Mat(key);
            item.outlineMaterial = Mat(key + "_Outline");
            item.spriteItem = Sprite(key);
            // Hidden fields that the asset file holds (no code writes them).
            JsonUtility.FromJsonOverwrite($"{{\"guid\":\"{Guid(key)}\",\"key\":\"{key}\"}}", item);
            Items.Items.Add(item);
        }
        Resources.Register("ItemDatabase", Items);
    }
    static string Guid(string key) => new Guid(System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes(key))).ToString("N");
    public static ItemData Item(string key) => Items.Items.First(i => i.name == key);

    /// <summary>An item lying in the world that the player picks up with E (a scene copy of the item's world prefab).</summary>
    public static GameObject Loose(string key, Vector3 position, Transform parent)
    {
        var go = UnityEngine.Object.Instantiate(Item(key).WorldPrefab, position, Quaternion.identity, parent);
        go.name = key;
        return go;
    }

    /// <summary>ItemPickUp with its prompt, run by the object's E action.</summary>
    static G_Interract PickUpOnE(GameObject go, ItemData item)
    {
        var pick = go.AddComponent<ItemPickUp>();
        pick.thoughtsDialogue = Thoughts;
        Prompt(go.transform, "Prompt", 2.5f);
        return Interactable(go, "[E] Pick up " + item.nameItem, pick, nameof(ItemPickUp.PickUp));
    }

    static void RegisterAudio()
    {
        Events.Clear();
        var lists = EventLists;
        lists.Clear();
        foreach (var (list, oneShot, path, length) in EventTable)
        {
            if (!lists.TryGetValue(list, out var so))
            {
                so = Asset<FmodEventSO>(list);
                so.Set("oneShotEventReferences", new List<EventReference>()).Set("complexEventReferences", new List<EventReference>());
                lists[list] = so;
            }
            var r = RuntimeManager.RegisterEvent(path, length);
            Events[path] = r;
            ((List<EventReference>)so.Get(oneShot ? "oneShotEventReferences" : "complexEventReferences")).Add(r);
        }
        RuntimeManager.RegisterLabels("VoicelinePara", "None", "VLMeLeg", "VLWhereTeamMates", "VLContactRadioStation", "VLRadioGotDestroyed",
            "VLFindToolsFixStation", "VLObjectiveList", "VLBloodOf87", "VLIShouldGoThisWay", "VLBewareAnimals", "VLCarefulColdHunger",
            "VLLodgeDiscovery", "VLBrosDead", "VLLetsSearchSmtUseful", "VLBatteryFound", "VLOnButCantConnect", "VLAntenaOnMap", "VLAntenaOOP",
            "VLNeedToTurnBackOn", "VLItWorkBackToPlane");
        var prefab = Engine.Prefab("AudioManager", go =>
        {
            go.AddComponent<AudioManager>().Set("listSO", lists.Values.ToList());
            go.AddComponent<VoicelinesManager>();
        });
        Resources.Register("Audio/AudioManager", prefab);
    }

    static DialogueConditionLine Line(DialogueCondition c, DialogueEmotion e, params string[] text) =>
        new DialogueConditionLine { condition = c, emotion = e, text = text };
    static StoryDialogueLine Story(StoryEvent ev, int order, DialogueEmotion e, params string[] text) =>
        new StoryDialogueLine { storyEvent = ev, storyOrder = order, emotion = e, text = text };

    static void RegisterDialogue()
    {
        Effects = new List<EmotionEffect>
        {
            Effect(DialogueEmotion.Neutral, 0, 0, 0),
            Effect(DialogueEmotion.Happy, 4, 6, 0),
            Effect(DialogueEmotion.Afraid, 0, 0, 1.5f),
        };
        StoryJournal = Asset<StoryJournal>("StoryJournal");
        Thoughts = Asset<ConditionalDialogue>("PlayerThoughts");
        Thoughts.lines = new[]
        {
            Line(DialogueCondition.Thirsty, DialogueEmotion.Afraid, "My throat is so dry...", "I need something to drink."),
            Line(DialogueCondition.Hungry, DialogueEmotion.Afraid, "My stomach is growling.", "I have to eat something."),
            Line(DialogueCondition.Cold, DialogueEmotion.Afraid, "I can't feel my fingers...", "I need to get warm, fast."),
            Line(DialogueCondition.FoundItem, DialogueEmotion.Happy, "This could be useful.", "Into the bag it goes."),
            Line(DialogueCondition.InventoryFull, DialogueEmotion.Neutral, "I can't carry any more of these."),
            Line(DialogueCondition.OutOfBreath, DialogueEmotion.Afraid, "I need to catch my breath..."),
            Line(DialogueCondition.HasSnowshoes, DialogueEmotion.Happy, "Walking on snow is much easier now."),
            Line(DialogueCondition.Hunter, DialogueEmotion.Neutral, "Got it. That's dinner."),
            Line(DialogueCondition.NoArrows, DialogueEmotion.Neutral, "I'm out of arrows."),
            Line(DialogueCondition.FailedCraft, DialogueEmotion.Neutral, "That doesn't make anything."),
            Line(DialogueCondition.SuccessfulCraft, DialogueEmotion.Happy, "That should do the trick!"),
            Line(DialogueCondition.Fishing, DialogueEmotion.Happy, "A fish! Finally some luck."),
            Line(DialogueCondition.FailedFishing, DialogueEmotion.Neutral, "It got away..."),
            Line(DialogueCondition.ReapairedItem, DialogueEmotion.Neutral, "I'm missing a part to fix this."),
        };
        Thoughts.storyLines = new[]
        {
            Story(StoryEvent.PlaneCrash, 0, DialogueEmotion.Afraid, "Argh... my leg.", "Where are the others?", "I have to contact the radio station."),
            Story(StoryEvent.FoundRadio, 1, DialogueEmotion.Afraid, "The radio is destroyed.", "I need tools to fix it."),
            Story(StoryEvent.Mission, 2, DialogueEmotion.Neutral, "Find parts, stay warm, stay fed."),
            Story(StoryEvent.BloodOnFloor, 3, DialogueEmotion.Afraid, "Blood on the snow...", "I should go this way."),
            Story(StoryEvent.Animals, 4, DialogueEmotion.Afraid, "Tracks. Beware of the animals."),
            Story(StoryEvent.Stats, 5, DialogueEmotion.Neutral, "Careful: the cold and hunger will get me."),
            Story(StoryEvent.Chalet, 6, DialogueEmotion.Happy, "A lodge! Shelter."),
            Story(StoryEvent.InChalet, 7, DialogueEmotion.Afraid, "They didn't make it...", "Let's search for something useful."),
            Story(StoryEvent.PickUpRadio, 8, DialogueEmotion.Happy, "A battery for the radio!"),
            Story(StoryEvent.ReaparedRadio, 9, DialogueEmotion.Neutral, "It turns on but can't connect.", "The antenna is on the map."),
            Story(StoryEvent.PickUpAntenna, 10, DialogueEmotion.Happy, "The antenna!"),
            Story(StoryEvent.RepairedAntenna, 11, DialogueEmotion.Happy, "I need to turn it back on.", "It works. Back to the plane!"),
        };
    }
    static EmotionEffect Effect(DialogueEmotion e, float amplitude, float frequency, float shake)
    {
        var fx = Asset<EmotionEffect>("Effect" + e);
        fx.emotion = e; fx.amplitude = amplitude; fx.frequency = frequency; fx.shakeIntensity = shake;
        return fx;
    }
}
