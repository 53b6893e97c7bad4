using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.Rendering.HighDefinition;
using UnityEngine.UI;
using static Build;

/// <summary>
/// The scene builders: each creates what the scene file holds (objects, components, serialized
/// values, persistent listeners, prefabs), in an order that lets each Start see what it needs.
/// </summary>
public static class Scenes
{
    public static void Register()
    {
        Engine.RegisterScene("Menu", Menu);
        Engine.RegisterScene("MapGame", MapGame);
    }

    // ======================================================================= Menu
    static void Menu()
    {
        Go("EventSystem").AddComponent<EventSystem>();
        Go("Main Camera", tag: "MainCamera").AddComponent<Camera>();

        var canvas = UI("Canvas", null);
        canvas.AddComponent<Canvas>();
        var menuGo = UI("MainMenu", canvas.transform);
        var background = UI("Background", menuGo.transform);
        var bgImage = Image("Image", background.transform);
        bgImage.gameObject.AddComponent<Animator>();
        Image("Mask", background.transform);
        var back = Button("Back", menuGo.transform, "Back");

        var main = UI("MainPanel", menuGo.transform);
        Image("Title", main.transform);
        var play = Button("Play", main.transform, "Play");
        var options = Button("Options", main.transform, "Options");
        var credits = Button("Credits", main.transform, "Credits");
        var quit = Button("Quit", main.transform, "Quit");
        var mainPanel = main.AddComponent<MainPanel>();
        quit.onClick.AddPersistentListener(mainPanel, nameof(MainPanel.QuitGame));

        var themes = new[] { "Blizzard", "Dawn", "Night" };
        var menu = menuGo.AddComponent<MainMenu>();
        menu.Set("backgrounds", themes.Select(t => Sprite("Background" + t)).ToList())
            .Set("masks", themes.Select(t => Sprite("Mask" + t)).ToList())
            .Set("logos", themes.Select(t => Sprite("Logo" + t)).ToList())
            .Set("colors", new List<ColorBlock>
            {
                Colors(new Color(0.8f, 0.9f, 1f)), Colors(new Color(1f, 0.8f, 0.6f)), Colors(new Color(0.5f, 0.6f, 0.9f)),
            })
            .Set("panelList", new List<GameObject> { main });
    }

    static ColorBlock Colors(Color highlight)
    {
        var c = ColorBlock.defaultColorBlock;
        c.highlightedColor = highlight;
        c.selectedColor = highlight;
        return c;
    }

    // ======================================================================= MapGame
    public class Map
    {
        public GameObject player, camera, gameManager, canvas, hud, inventory;
        public PlayerController controller;
        public DialogueQueue dialogueQueue;
        public GameObject pause;
        public OpenCanva openCanva;
        public Chalet chalet;
    }

    static void MapGame()
    {
        var m = new Map();
        Go("EventSystem").AddComponent<EventSystem>();
        Ground();
        Canvas(m);
        Dialogue(m);
        GameManagerAndHud(m);
        Player(m);
        MainCamera(m);
        Inventory(m);
        PauseCanvas(m);
        SaveAndSleep(m);
        Shelters(m);
        Cinematic(m);
    }

    static void Ground()
    {
        // Flat ground whose top is at y = 101 (arrows die at y <= 100).
        var ground = Box("Ground", null, new Vector3(0, 100, 0), new Vector3(400, 2, 400), layer: "Walkable");
        ground.GetComponent<MeshRenderer>().enabled = true;
    }

    static void Canvas(Map m)
    {
        m.canvas = UI("Canvas", null);
        m.canvas.AddComponent<Canvas>();
    }

    static void Dialogue(Map m)
    {
        var root = Go("Dialogue");
        m.dialogueQueue = root.AddComponent<DialogueQueue>();
        var ui = UI("DialogueUI", m.canvas.transform);
        var background = Image("BackgroundDialogue", ui.transform);
        var text = Text("DialogueText", ui.transform);
        text.gameObject.AddComponent<EmotionTextAnimator>().effects = Assets.Effects;
        var ddm = root.AddComponent<DynamicDialogueManager>();
        ddm.dialogueUI = ui;
        ddm.dialogueText = text;
        ddm.Set("backgroundDialogue", background.gameObject).Set("storyJournal", Assets.StoryJournal);
        ui.SetActive(false);
    }

    static void GameManagerAndHud(Map m)
    {
        m.hud = UI("Interface", m.canvas.transform);
        var hunger = Image("HungerBar", m.hud.transform, Sprite("HungerBar"), filled: true);
        var thirst = Image("ThirstBar", m.hud.transform, Sprite("ThirstBar"), filled: true);
        var cold = Image("ColdBar", m.hud.transform, Sprite("ColdBar"), filled: true);
        var clock = UI("Clock", m.hud.transform);
        var timer = clock.AddComponent<Timer>();
        timer.timeTextHour = Text("Hours", clock.transform);
        timer.timeTextMinute = Text("Minutes", clock.transform);
        timer.sun = Image("Sun", clock.transform, Sprite("Sun"));
        timer.moon = Image("Moon", clock.transform, Sprite("Moon"));

        m.gameManager = Go("GameManager");
        var gm = m.gameManager.AddComponent<GameManager>();
        gm.interfaceUI = m.hud;
        gm.hungerBar = hunger; gm.thirstBar = thirst; gm.coldBar = cold;
        timer.hour = gm;
        m.gameManager.AddComponent<UseItems>();
    }

    static void Player(Map m)
    {
        m.player = Go("Player", null, new Vector3(0, 102.05f, 0), tag: "Player", layer: "Ignore Raycast");
        var rb = m.player.AddComponent<Rigidbody>();
        rb.freezeRotation = true;
        var capsule = m.player.AddComponent<CapsuleCollider>();
        capsule.radius = 0.4f; capsule.height = 2;
        Go("head", m.player.transform, new Vector3(0, 0.7f, 0));
        var model = Go("Model", m.player.transform);
        model.AddComponent<Animator>();
        model.AddComponent<AnimationToPlayer>().Set("player", m.player);

        m.controller = m.player.AddComponent<PlayerController>();
        m.controller.speedMultiplier = 1;
        m.controller.thoughtsDialogue = Assets.Thoughts;
        m.controller.dialogueQueue = m.dialogueQueue;
        m.controller.Set("defaultSpeedMult", 1f).Set("groundLayers", (LayerMask)LayerMask.GetMask("Default", "Walkable"));
        m.player.AddComponent<PlayerWatch>();

        var use = m.gameManager.GetComponent<UseItems>();
        use.player = m.player.transform;
        use.handPlayer = Go("Hand", m.player.transform, new Vector3(0.3f, 0.4f, 0.5f)).transform;
        use.playerFeetL = Go("FootL", m.player.transform, new Vector3(-0.15f, -1, 0)).transform;
        use.playerFeetR = Go("FootR", m.player.transform, new Vector3(0.15f, -1, 0)).transform;
    }

    static void MainCamera(Map m)
    {
        m.camera = Go("Main Camera", tag: "MainCamera");
        m.camera.AddComponent<Camera>().fieldOfView = 70;
        m.camera.AddComponent<HDAdditionalCameraData>();
        m.camera.AddComponent<CameraControllerPlayer>().player = m.player;
        m.camera.transform.position = m.player.transform.position + new Vector3(0, 0.85f, 0.2f);
    }

    static void PauseCanvas(Map m)
    {
        m.pause = UI("PauseMenu", m.canvas.transform, active: false);
        m.openCanva = m.player.AddComponent<OpenCanva>();
        m.openCanva.Set("canvas", m.pause);
    }

    /// <summary>A sleep place: its trigger, the spot the player wakes at and the prompt shown in the trigger.</summary>
    public static void SleepPlace(GameObject root, Vector3 size)
    {
        var zone = Go("SleepZone", root.transform);
        var box = zone.AddComponent<BoxCollider>();
        box.isTrigger = true; box.size = size;
        var detection = zone.AddComponent<InterractableDetection>();
        var spawn = Go("SpawnPoint", root.transform, new Vector3(0, 1.05f, -size.z / 2 - 1));
        var prompt = Go("SleepPrompt", root.transform, new Vector3(0, 2, 0));
        prompt.AddComponent<TextMeshPro>().text = "[Q] Sleep";
        prompt.SetActive(false);
        root.GetComponent<SaveObject>().Set("playerSpawnPos", spawn.transform).Set("triggerBox", detection).Set("inputText", prompt);
    }

    static void SaveAndSleep(Map m)
    {
        var fade = UI("Fade", m.canvas.transform);
        fade.AddComponent<CanvasGroup>().alpha = 0;
        Image("Black", fade.transform);

        var save = Go("SaveManager").AddComponent<SaveManager>();
        save.Set("itemsContainer", Go("Items").transform).Set("tentsContainer", Go("Tents").transform).Set("tentPrefab", Assets.TentPrefab);

        var bed = Go("SleepPoint", null, new Vector3(6, 101, 6));
        Box("Bed", bed.transform, new Vector3(0, 0.25f, 0), new Vector3(2, 0.5f, 1));
        bed.AddComponent<SaveObject>();
        SleepPlace(bed, new Vector3(4, 4, 4));
    }

    static void Shelters(Map m)
    {
        var chaletGo = Box("Chalet", null, new Vector3(0, 101, 40), new Vector3(1, 1, 1), collider: false);
        var chalet = chaletGo.AddComponent<Chalet>();
        var inside = Go("Inside", chaletGo.transform, new Vector3(0, 2, 0));
        var trigger = inside.AddComponent<BoxCollider>();
        trigger.isTrigger = true; trigger.size = new Vector3(10, 5, 10);
        var detection = inside.AddComponent<InTriggerDetection>();
        var roof1 = Go("RoofLeft", chaletGo.transform, new Vector3(-2.5f, 6, 0)).AddComponent<BoxCollider>();
        roof1.size = new Vector3(5, 0.3f, 11);
        roof1.transform.rotation = Quaternion.Euler(0, 0, 30);
        var roof2 = Go("RoofRight", chaletGo.transform, new Vector3(2.5f, 6, 0)).AddComponent<BoxCollider>();
        roof2.size = new Vector3(5, 0.3f, 11);
        roof2.transform.rotation = Quaternion.Euler(0, 0, -30);
        chalet.snowColliders = new List<BoxCollider> { roof1, roof2 };
        chalet.Set("center", Go("Center", chaletGo.transform, new Vector3(0, 1, 0)).transform).Set("detection", detection);
        m.chalet = chalet;

        var plane = Box("PlaneWreck", null, new Vector3(-30, 102, 0), new Vector3(4, 2, 12));
        var planeZone = Go("PlaneZone", null, new Vector3(-30, 103, 0));
        var pz = planeZone.AddComponent<BoxCollider>();
        pz.isTrigger = true; pz.size = new Vector3(16, 6, 20);
        planeZone.AddComponent<DetectionPlane>();
    }

    static void Cinematic(Map m)
    {
        Go("AmbianceManager").AddComponent<AmbianceManager>();
        var skybox = Go("Skybox");
        var points = Go("TravelPoints");
        var views = new[] { new Vector3(0, 160, -60), new Vector3(-30, 130, -20), new Vector3(0, 115, 20), new Vector3(0, 104, -4) };
        for (int i = 0; i < views.Length; i++)
        {
            var p = Go("Point" + i, points.transform, views[i]);
            p.transform.rotation = Quaternion.LookRotation(new Vector3(0, 101, 10) - views[i]);
        }
        var cinematic = Go("Cinematique");
        cinematic.AddComponent<Cinematique>().Set("TravelPointsList", points.transform).Set("skybox", skybox);
        cinematic.AddComponent<CinematiqueTestStart>();
    }

    static void Inventory(Map m)
    {
        var root3D = Go("Inventory3D", null, new Vector3(0, -50, 0));
        var camGo = Go("InventoryCamera", root3D.transform, new Vector3(0, 1.5f, -3));
        var invCam = camGo.AddComponent<Camera>();
        camGo.transform.rotation = Quaternion.Euler(20, 0, 0);

        m.inventory = Go("InventaireBag");
        var bag = m.inventory.AddComponent<InventaireBag>();
        bag.inventory3DRoot = root3D.transform;
        bag.inventoryCamera = invCam;
        bag.playerCamera = m.camera.transform;
        bag.cameraController = m.camera.GetComponent<CameraControllerPlayer>();
        bag.buttonCraft = Button("CraftButton", m.canvas.transform, "Craft").gameObject;
        bag.buttonEndCraft = Button("EndCraftButton", m.canvas.transform, "Cancel").gameObject;

        var types = System.Enum.GetValues(typeof(SlotType)).Cast<SlotType>().ToList();
        for (int i = 0; i < types.Count; i++)
        {
            var slotGo = Go("Slot_" + types[i], root3D.transform, new Vector3((i % 7) * 0.6f - 1.8f, 0, (i / 7) * 0.6f));
            var slot = slotGo.AddComponent<Slot>();
            slot.slotType = types[i];
            slot.maxItem = types[i] == SlotType.ARROW ? 20 : 10;
            slot.visualRoot = Go("Visuals", slotGo.transform).transform;
            bag.slots.Add(slot);
        }
    }
}
