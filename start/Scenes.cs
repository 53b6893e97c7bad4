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
        Go("MusicStarter").AddComponent<MainMenuMusicStarter>();

        var canvas = UI("Canvas", null);
        canvas.AddComponent<Canvas>();
        var menuGo = UI("MainMenu", canvas.transform);
        var menu = menuGo.AddComponent<MainMenu>();
        MenuFrame(menu, new[] { "Blizzard", "Dawn", "Night" });

        var main = UI("MainPanel", null);
        var play = PlayPanelUI(menuGo.transform, main.transform);
        var options = OptionsPanelUI(menuGo.transform, main.transform);
        var credits = UI("CreditsPanel", menuGo.transform);
        credits.AddComponent<CreditsPanel>().Set("mainMenu", main.transform);
        Text("CreditsText", credits.transform, "A game made by students. Thanks for playing!").gameObject.AddComponent<SetTextSettings>();
        Button("CreditsOk", credits.transform, "Ok");

        main.transform.SetParent(menuGo.transform, false);
        Image("Title", main.transform);
        var mainPanel = main.AddComponent<MainPanel>();
        var panels = new[] { play, options, credits };
        foreach (var (name, panel) in new[] { ("Play", play), ("Options", options), ("Credits", credits) })
        {
            var b = Button(name, main.transform, name);
            b.GetComponentInChildren<TMP_Text>().gameObject.AddComponent<SetTextSettings>();
            b.onClick.AddPersistentListener(main, nameof(GameObject.SetActive), false);
            b.onClick.AddPersistentListener(panel, nameof(GameObject.SetActive), true);
        }
        var quit = Button("Quit", main.transform, "Quit");
        quit.GetComponentInChildren<TMP_Text>().gameObject.AddComponent<SetTextSettings>();
        quit.onClick.AddPersistentListener(mainPanel, nameof(MainPanel.QuitGame));
        var back = menuGo.transform.Find("Back").GetComponent<Button>();
        back.onClick.AddPersistentListener(main, nameof(GameObject.SetActive), true);
        foreach (var p in panels) back.onClick.AddPersistentListener(p, nameof(GameObject.SetActive), false);

        menu.Set("panelList", new List<GameObject> { play, options, credits, main });
        // The panels wait hidden under the main panel; their Start runs when first shown.
        menuGo.AddComponent<DisableObjectOnStart>().Set("objectsToInactiveOnStart", panels.ToList())
            .Set("objectsToActiveOnStart", new List<GameObject>()).Set("objectsToInactiveOnEnd", new List<GameObject>())
            .Set("objectsToActiveOnEnd", new List<GameObject>());
    }

    /// <summary>MainMenu's background, mask and back button, and its theme lists.</summary>
    static void MenuFrame(MainMenu menu, string[] themes)
    {
        var background = UI("Background", menu.transform);
        Image("Image", background.transform).gameObject.AddComponent<Animator>();
        Image("Mask", background.transform);
        Button("Back", menu.transform, "Back");
        var tints = new[] { new Color(0.8f, 0.9f, 1f), new Color(1f, 0.8f, 0.6f), new Color(0.5f, 0.6f, 0.9f) };
        menu.Set("backgrounds", themes.Select(t => Sprite("Background" + t)).ToList())
            .Set("masks", themes.Select(t => Sprite("Mask" + t)).ToList())
            .Set("logos", themes.Select(t => Sprite("Logo" + t)).ToList())
            .Set("colors", themes.Select((t, i) => Colors(tints[i])).ToList())
            .Set("panelList", new List<GameObject>());
    }

    static GameObject PlayPanelUI(Transform menu, Transform main)
    {
        var go = UI("PlayPanel", menu);
        var panel = go.AddComponent<PlayPanel>();
        var interaction = UI("SaveInteraction", go.transform);
        Text("SlotText", interaction.transform, "Error");
        Button("PlaySave", interaction.transform, "Play");
        var emptySave = Sprite("EmptySave");
        for (int n = 1; n <= 4; n++)
        {
            var slot = Button("Slot" + n, go.transform);
            slot.GetComponent<Image>().sprite = emptySave;
            Text("Text", slot.transform, "Slot " + n);
            var place = slot.gameObject.AddComponent<SaveEmplacementMenu>();
            slot.onClick.AddPersistentListener(place, nameof(SaveEmplacementMenu.SetSaveNumber), n);
            slot.onClick.AddPersistentListener(panel, nameof(PlayPanel.SetPlayFunction));
        }
        var modes = UI("ModeChoosePanel", go.transform);
        var anySlot = go.GetComponentInChildren<SaveEmplacementMenu>();
        foreach (var (name, difficulty) in new[] { ("Easy", 1), ("Normal", 2), ("Hard", 3) })
        {
            var b = Button(name, modes.transform, name);
            b.onClick.AddPersistentListener(anySlot, nameof(SaveEmplacementMenu.SetDifficulty), difficulty);
            b.onClick.AddPersistentListener(panel, nameof(PlayPanel.StartGame));
        }
        modes.SetActive(false);
        var confirm = UI("RaycastStopDeletion", go.transform);
        var confirmText = Text("DeleteText", confirm.transform, "Error");
        var yes = Button("ConfirmDelete", confirm.transform, "Delete");
        yes.onClick.AddPersistentListener(panel, nameof(PlayPanel.DeleteSave));
        yes.onClick.AddPersistentListener(panel, nameof(PlayPanel.SetPlayFunction));
        yes.onClick.AddPersistentListener(confirm, nameof(GameObject.SetActive), false);
        Button("CancelDelete", confirm.transform, "Cancel").onClick.AddPersistentListener(confirm, nameof(GameObject.SetActive), false);
        confirm.SetActive(false);
        var loading = UI("LoadingScreen", go.transform);
        Text("LoadingText", loading.transform, "Loading...");
        var screen = loading.AddComponent<LoadingScreen>();
        loading.SetActive(false);
        panel.Set("textSlotDeleteConfirm", confirmText).Set("mainMenu", main).Set("saveInterractionPanel", interaction.transform)
            .Set("loadingScreen", screen).Set("emptyScreenSprite", emptySave.texture);
        return go;
    }

    static readonly (string parent, string action)[] Rebindable =
    {
        ("Forward", "Move"), ("Backward", "Move"), ("Left", "Move"), ("Right", "Move"), ("Jump", "Jump"), ("Inventory", "Inventory"),
        ("Interact", "Interact"), ("Sleep", "Sleep"), ("Watch", "Watch"), ("Pause", "Escape"),
    };
    /// <summary>One ControlButton per rebindable binding, under a parent named after it, with its warning icon.</summary>
    static void ControlButtons(Transform panel)
    {
        foreach (var (parent, action) in Rebindable)
        {
            var holder = UI(parent, panel);
            holder.AddComponent<Image>().color = new Color(1, 1, 1, 0);
            Text("Label", holder.transform, parent);
            var b = Button(parent + "Key", holder.transform);
            var warn = Image("Warn", holder.transform, Sprite("Warning"));
            var cb = b.gameObject.AddComponent<ControlButton>();
            cb.text = Text("Key", b.transform);
            cb.Set("input", InputActionReference.Create(InputSystem.actions.FindAction(action))).Set("warnSprite", warn);
            b.onClick.AddPersistentListener(cb, nameof(ControlButton.Rebind));
        }
    }
    static void VolumeSliders(Transform panel)
    {
        foreach (var name in new[] { "MasterVolume", "AmbientVolume", "InterfaceVolume", "MusicVolume", "SFXVolume" })
        {
            var holder = UI(name, panel);
            Text("Label", holder.transform, name);
            Slider("Slider", holder.transform);
        }
    }

    static GameObject OptionsPanelUI(Transform menu, Transform main)
    {
        var go = UI("OptionsPanel", menu);
        var options = go.AddComponent<OptionsPanel>();
        options.Set("mainMenu", main);
        var nav = UI("NavigationPanel", go.transform);
        var audio = UI("AudioPanel", go.transform);
        VolumeSliders(audio.transform);
        var controls = UI("ControlsPanel", go.transform);
        ControlButtons(controls.transform);
        var mouse = Slider("MouseSensitivity", controls.transform, 0.17f);
        mouse.minValue = 0.01f;
        Text("Indicator", mouse.transform);
        var font = UI("FontPanel", go.transform);
        Slider("SizeSlider", font.transform, 0);
        foreach (var (name, color) in new[] { ("WhiteButton", 0), ("BlueButton", 1), ("OrangeButton", 2) })
        {
            var b = Button(name, font.transform, name.Replace("Button", ""));
            var style = b.GetComponentInChildren<TMP_Text>().gameObject.AddComponent<SetTextSettings>();
            b.onClick.AddPersistentListener(style, nameof(SetTextSettings.SetGlobalTextColor), color);
        }
        var sample = UI("DropdownSample", font.transform);
        var dd1 = UI("Dropdown", sample.transform).AddComponent<TMP_Dropdown>();
        var dd2 = UI("DropdownPlaceholder", sample.transform).AddComponent<TMP_Dropdown>();
        foreach (var dd in new[] { dd1, dd2 }) dd.options.AddRange(new[] { "Option A", "Option B", "Option C" }.Select(t => new TMP_Dropdown.OptionData(t)));
        dd2.Set("m_Value", -1);
        var result = Text("SampleResult", sample.transform);
        var ds = sample.AddComponent<DropdownSample>();
        ds.Set("text", result).Set("dropdownWithoutPlaceholder", dd1).Set("dropdownWithPlaceholder", dd2);
        Button("SampleSubmit", sample.transform, "Submit").onClick.AddPersistentListener(ds, nameof(DropdownSample.OnButtonClick));

        var tabs = new[] { ("AudioTab", audio, 0), ("ControlsTab", controls, 1), ("FontTab", font, 2) };
        foreach (var (name, tab, index) in tabs)
        {
            var b = Button(name, nav.transform, name.Replace("Tab", ""));
            b.onClick.AddPersistentListener(options, "set_panel", index);
            foreach (var (_, other, _) in tabs) b.onClick.AddPersistentListener(other, nameof(GameObject.SetActive), other == tab);
        }
        Button("ResetSettings", nav.transform, "Reset").onClick.AddPersistentListener(options, nameof(OptionsPanel.ResetSettings));
        Button("SaveSettings", nav.transform, "Save").onClick.AddPersistentListener(options, nameof(OptionsPanel.SaveSettings));
        return go;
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
        public Button loadButton;
        public GameObject journal;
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
        Journal(m);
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
        timer.timeTextHour.gameObject.AddComponent<SetTextSettings>();
        timer.timeTextMinute.gameObject.AddComponent<SetTextSettings>();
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
        m.pause = UI("PauseMenu", m.canvas.transform);
        var menu = m.pause.AddComponent<MainMenu>();
        MenuFrame(menu, new[] { "Pause" });
        var buttons = UI("PauseButtons", m.pause.transform);
        var resume = Button("Resume", buttons.transform, "Resume");
        resume.onClick.AddPersistentListener(menu, nameof(MainMenu.Resume));
        resume.onClick.AddPersistentListener(resume.gameObject.AddComponent<ResumeAllPausedSoundUIButton>(), nameof(ResumeAllPausedSoundUIButton.ResumeButtonMethod));
        var load = Button("LoadSave", buttons.transform, "Load");
        Button("ToMenu", buttons.transform, "Main menu").onClick.AddPersistentListener(menu, nameof(MainMenu.LoadMenu));
        var quit = Button("QuitGame", buttons.transform, "Quit");

        var settings = UI("SettingsPanel", m.pause.transform);
        var ingame = settings.AddComponent<InGameSettings>();
        var audio = UI("AudioPanel", settings.transform);
        VolumeSliders(audio.transform);
        var controls = UI("ControlPanel", settings.transform);
        ControlButtons(controls.transform);
        ingame.Set("audioPanel", audio.transform).Set("controlPanel", controls.transform);
        foreach (var (name, tab, other) in new[] { ("AudioTab", audio, controls), ("ControlsTab", controls, audio) })
        {
            var b = Button(name, settings.transform, name.Replace("Tab", ""));
            b.onClick.AddPersistentListener(tab, nameof(GameObject.SetActive), true);
            b.onClick.AddPersistentListener(other, nameof(GameObject.SetActive), false);
        }
        Button("ResetSettings", settings.transform, "Reset").onClick.AddPersistentListener(ingame, nameof(InGameSettings.ResetSettings));
        Button("SaveSettings", settings.transform, "Save").onClick.AddPersistentListener(ingame, nameof(InGameSettings.SaveSettings));
        m.pause.SetActive(false);

        m.openCanva = m.player.AddComponent<OpenCanva>();
        m.openCanva.Set("canvas", m.pause).Set("loadButton", load);
        quit.onClick.AddPersistentListener(m.openCanva, nameof(OpenCanva.QuitGame));
        m.loadButton = load;
    }

    static void Journal(Map m)
    {
        var toggle = Go("JournalToggle").AddComponent<JournalToggleUI>();
        m.journal = UI("Journal", m.canvas.transform);
        var tabs = m.journal.AddComponent<JournalTabsUI>();
        var tabBar = UI("Tabs", m.journal.transform);
        foreach (var name in new[] { "Craft", "Tuto", "Story", "Recipe" })
        {
            var panel = UI(name + "Panel", m.journal.transform);
            var b = Button(name + "Tab", tabBar.transform, name);
            var tab = b.gameObject.AddComponent<JournalTabButtonUI>();
            b.onClick.AddPersistentListener(tabs, "Open" + name + "Tab");
            tabs.Set(name.ToLower() + "Panel", panel).Set(name.ToLower() + "Button", tab);
        }
        Text("TutoText", m.journal.transform.Find("TutoPanel"), "WASD to walk, Shift to run, Space to jump, E to interact, Q to sleep, Tab for the backpack, J for the journal, T for the watch.");
        toggle.Set("journalRoot", m.journal).Set("toggleAction", InputActionReference.Create(InputSystem.actions.FindAction("Journal")));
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
        m.loadButton.onClick.AddPersistentListener(save, nameof(SaveManager.Load));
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
