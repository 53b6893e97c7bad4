/*
 * Builds the Menu and MapGame scenes in code, object by object, with the helpers imported from
 * Build (Go, UI, Box, Text, Button, Image, Slider, Sprite, Set and AddPersistentListener).
 * Register hands both builders to the engine by name. Each builder stores references and button
 * listeners the way a saved scene would. MapGame passes one Map record through about twenty steps,
 * and each step reads objects stored by earlier ones, so the step order is fixed. Within a step,
 * objects are added in the order their components' Start methods need.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.Rendering;
using UnityEngine.Rendering.HighDefinition;
using UnityEngine.UI;
using static Build;

/// <summary>
/// The scene builders: each creates what the scene file holds (objects, components, serialized
/// values, persistent listeners, prefabs), in an order that lets each Start see what it needs.
/// </summary>
public static class Scenes
{
    /// <summary>True until the first scene is built: a scene opened directly is played as in the editor.</summary>
    static bool openedDirectly;

    public static void Register()
    {
        // Set on every Register, and cleared only after a builder has finished. The whole first
        // build after Boot therefore sees true, and every later scene load sees false. Cinematic
        // reads it while MapGame is being built.
        openedDirectly = true;
        Engine.RegisterScene("Menu", () => { Menu(); openedDirectly = false; });
        Engine.RegisterScene("MapGame", () => { MapGame(); openedDirectly = false; });
    }

    // ======================================================================= Menu
    static void Menu()
    {
        Go("EventSystem").AddComponent<EventSystem>();
        Go("Main Camera", tag: "MainCamera").AddComponent<Camera>();

        var canvas = UI("Canvas", null);
        canvas.AddComponent<Canvas>();
        var menuGo = UI("MainMenu", canvas.transform);
        var menu = menuGo.AddComponent<MainMenu>();
        MenuFrame(menu, new[] { "Blizzard", "Dawn", "Night" });

        // MainPanel starts without a parent so its transform can be handed to the panels built
        // next. It is moved under MainMenu only after them, which makes it MainMenu's last child.
        var main = UI("MainPanel", null);
        var play = PlayPanelUI(menuGo.transform, main.transform);
        var options = OptionsPanelUI(menuGo.transform, main.transform);
        var credits = UI("CreditsPanel", menuGo.transform);
        credits.AddComponent<CreditsPanel>().Set("mainMenu", main.transform);
        Text("CreditsText", credits.transform, "A game made by students. Thanks for playing!").gameObject.AddComponent<SetTextSettings>();

        main.transform.SetParent(menuGo.transform, false);
        Image("Title", main.transform);
        var mainPanel = main.AddComponent<MainPanel>();
        var panels = new[] { play, options, credits };
        // Each button's two listeners run in order: first hide the main panel, then show the
        // button's own panel.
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
        // Back was created by MenuFrame, so MenuFrame must run before this Find. One click shows
        // the main panel again and hides all three panels.
        var back = menuGo.transform.Find("Back").GetComponent<Button>();
        back.onClick.AddPersistentListener(main, nameof(GameObject.SetActive), true);
        foreach (var p in panels) back.onClick.AddPersistentListener(p, nameof(GameObject.SetActive), false);

        // Replaces the empty list that MenuFrame stored. The pause menu keeps its empty list.
        menu.Set("panelList", new List<GameObject> { play, options, credits, main });
        // The panels wait hidden under the main panel; their Start runs when first shown.
        menuGo.AddComponent<DisableObjectOnStart>().Set("objectsToInactiveOnStart", panels.ToList())
            .Set("objectsToActiveOnStart", new List<GameObject>()).Set("objectsToInactiveOnEnd", new List<GameObject>())
            .Set("objectsToActiveOnEnd", new List<GameObject>());
        // After MainMenu, whose Start loads the saved settings that the music's volume comes from.
        Go("MusicStarter").AddComponent<MainMenuMusicStarter>();
    }

    /// <summary>MainMenu's background, mask and back button, and its theme lists.</summary>
    static void MenuFrame(MainMenu menu, string[] themes)
    {
        // The background image carries an Animator. The mask and the Back button sit beside it
        // under the menu.
        var background = UI("Background", menu.transform);
        Image("Image", background.transform).gameObject.AddComponent<Animator>();
        Image("Mask", background.transform);
        Button("Back", menu.transform, "Back");
        // Tints are matched to themes by index, so at most three themes can be given. The pause
        // menu's single theme uses only the first tint. Example: Dawn, at index 1, gets the (1,
        // 0.8, 0.6) highlight.
        var tints = new[] { new Color(0.8f, 0.9f, 1f), new Color(1f, 0.8f, 0.6f), new Color(0.5f, 0.6f, 0.9f) };
        // Each sprite name joins a prefix with the theme name, such as BackgroundBlizzard,
        // MaskBlizzard and LogoBlizzard.
        menu.Set("backgrounds", themes.Select(t => Sprite("Background" + t)).ToList())
            .Set("masks", themes.Select(t => Sprite("Mask" + t)).ToList())
            .Set("logos", themes.Select(t => Sprite("Logo" + t)).ToList())
            .Set("colors", themes.Select((t, i) => Colors(tints[i])).ToList())
            .Set("panelList", new List<GameObject>());
    }

    /// <summary>
    /// Builds four slot buttons, a difficulty chooser, a delete confirmation and a loading screen;
    /// the last three start hidden. PlayPanel then receives references to the confirmation text,
    /// the main panel, the interaction panel, the loading screen and the empty-slot texture.
    /// </summary>
    static GameObject PlayPanelUI(Transform menu, Transform main)
    {
        var go = UI("PlayPanel", menu);
        var panel = go.AddComponent<PlayPanel>();
        var interaction = UI("SaveInteraction", go.transform);
        Text("SlotText", interaction.transform, "Error");
        Button("PlaySave", interaction.transform, "Play");
        var emptySave = Sprite("EmptySave");
        // Slots are numbered 1 to 4. A click first stores the number on that slot's own
        // SaveEmplacementMenu, then calls PlayPanel.SetPlayFunction.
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
        // The first SaveEmplacementMenu under the panel is Slot1's, because SaveInteraction comes
        // first and holds none. Every difficulty button sends its number to that one component.
        var anySlot = go.GetComponentInChildren<SaveEmplacementMenu>();
        // Easy sends 1, Normal 2 and Hard 3, and each button sets the difficulty before calling
        // StartGame.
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
        // Confirming runs three listeners in order: delete the save, rebuild the play action, then
        // hide the confirmation.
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

    /// <summary>
    /// Each entry names the holder object shown in the controls list and the input action it
    /// rebinds. The four directions share the Move action, and Pause maps to Escape.
    /// </summary>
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
            // The holder's image has alpha 0, so it draws nothing.
            holder.AddComponent<Image>().color = new Color(1, 1, 1, 0);
            Text("Label", holder.transform, parent);
            var b = Button(parent + "Key", holder.transform);
            // The warning icon starts hidden and is handed to the ControlButton as warnSprite.
            var warn = Image("Warn", holder.transform, Sprite("Warning"));
            warn.gameObject.SetActive(false);
            var cb = b.gameObject.AddComponent<ControlButton>();
            cb.text = Text("Key", b.transform);
            // FindAction looks the action up by name in the project-wide actions, and
            // InputActionReference.Create wraps it.
            cb.Set("input", InputActionReference.Create(InputSystem.actions.FindAction(action))).Set("warnSprite", warn);
            b.onClick.AddPersistentListener(cb, nameof(ControlButton.Rebind));
        }
    }
    static void VolumeSliders(Transform panel)
    {
        // Every slider is named Slider. The screen listing therefore shows lines like "slider
        // MasterVolume/Slider", and the slide command reaches each one by its holder's name.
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
        // Only the audio panel starts active; the controls and font panels start hidden.
        var controls = UI("ControlsPanel", go.transform, active: false);
        ControlButtons(controls.transform);
        // Sensitivity starts at 0.17, and the slider cannot go below 0.01.
        var mouse = Slider("MouseSensitivity", controls.transform, 0.17f);
        mouse.minValue = 0.01f;
        Text("Indicator", mouse.transform);
        var font = UI("FontPanel", go.transform, active: false);
        Slider("SizeSlider", font.transform, 0);
        // The indices 0, 1 and 2 for white, blue and orange go to SetGlobalTextColor on the
        // SetTextSettings of each button's own label.
        foreach (var (name, color) in new[] { ("WhiteButton", 0), ("BlueButton", 1), ("OrangeButton", 2) })
        {
            var b = Button(name, font.transform, name.Replace("Button", ""));
            var style = b.GetComponentInChildren<TMP_Text>(true).gameObject.AddComponent<SetTextSettings>();
            b.onClick.AddPersistentListener(style, nameof(SetTextSettings.SetGlobalTextColor), color);
        }
        var sample = UI("DropdownSample", font.transform);
        var dd1 = UI("Dropdown", sample.transform).AddComponent<TMP_Dropdown>();
        var dd2 = UI("DropdownPlaceholder", sample.transform).AddComponent<TMP_Dropdown>();
        foreach (var dd in new[] { dd1, dd2 }) dd.options.AddRange(new[] { "Option A", "Option B", "Option C" }.Select(t => new TMP_Dropdown.OptionData(t)));
        // Setting the raw field to -1 makes this dropdown start with no option chosen, which the
        // screen listing prints as "(none)".
        dd2.Set("m_Value", -1);
        var result = Text("SampleResult", sample.transform);
        var ds = sample.AddComponent<DropdownSample>();
        ds.Set("text", result).Set("dropdownWithoutPlaceholder", dd1).Set("dropdownWithPlaceholder", dd2);
        Button("SampleSubmit", sample.transform, "Submit").onClick.AddPersistentListener(ds, nameof(DropdownSample.OnButtonClick));

        // Each tab carries its panel index, from 0 to 2.
        var tabs = new[] { ("AudioTab", audio, 0), ("ControlsTab", controls, 1), ("FontTab", font, 2) };
        foreach (var (name, tab, index) in tabs)
        {
            var b = Button(name, nav.transform, name.Replace("Tab", ""));
            // set_panel is the setter of the panel property. The SetActive listeners that follow
            // pass true only for the tab's own panel. Example: the Controls tab stores 1, hides
            // audio, shows controls and hides font.
            b.onClick.AddPersistentListener(options, "set_panel", index);
            foreach (var (_, other, _) in tabs) b.onClick.AddPersistentListener(other, nameof(GameObject.SetActive), other == tab);
        }
        Button("ResetSettings", nav.transform, "Reset").onClick.AddPersistentListener(options, nameof(OptionsPanel.ResetSettings));
        Button("SaveSettings", nav.transform, "Save").onClick.AddPersistentListener(options, nameof(OptionsPanel.SaveSettings));
        return go;
    }

    /// <summary>
    /// Uses the tint for both the highlighted and the selected state, so a button keeps the tint
    /// after a click selects it.
    /// </summary>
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
        /// <summary>
        /// Filled by the MapGame steps as they build each part and read by the steps after them. A
        /// field read before its step has run is null.
        /// </summary>
        public GameObject player, camera, gameManager, canvas, hud, inventory;
        public PlayerController controller;
        public DialogueQueue dialogueQueue;
        public GameObject pause;
        public OpenCanva openCanva;
        public Chalet chalet;
        public Button loadButton;
        public GameObject journal;
        public CraftZoneCrafter crafter;
        public Transform items;
    }

    static void MapGame()
    {
        // Player reads the dialogue queue and the GameManager's UseItems; MainCamera reads the
        // player; Inventory reads the camera. SaveAndSleep needs the pause menu's load button and
        // creates the Items container that ItemsAround and StandPondAndRepairs fill. CraftBook
        // needs Inventory's crafter, the journal steps need Journal, and SkyWeatherAndEffects
        // needs the chalet from Shelters.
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
        CraftBook(m);
        SaveAndSleep(m);
        ItemsAround(m);
        HandsAndCooking(m);
        StandPondAndRepairs(m);
        Animals(m);
        StoryAndSounds(m);
        Shelters(m);
        World(m);
        SkyWeatherAndEffects(m);
        Cinematic(m);
    }

    /// <summary>
    /// A 400 m square box, 2 m high, on the Walkable layer, which is the layer Player and the
    /// rabbit spawner use as ground.
    /// </summary>
    static void Ground()
    {
        // Flat ground whose top is at y = 101 (arrows die at y <= 100).
        Box("Ground", null, new Vector3(0, 100, 0), new Vector3(400, 2, 400), layer: "Walkable");
    }

    static void Canvas(Map m)
    {
        // The one screen canvas of the map. The HUD, dialogue, journal, pause menu, tooltip and
        // watch are all built under it.
        m.canvas = UI("Canvas", null);
        m.canvas.AddComponent<Canvas>();
    }

    static void Dialogue(Map m)
    {
        var root = Go("Dialogue");
        // The queue and DynamicDialogueManager share the Dialogue object, which lets
        // StoryAndSounds reach the manager through the queue.
        m.dialogueQueue = root.AddComponent<DialogueQueue>();
        var ui = UI("DialogueUI", m.canvas.transform);
        var background = Image("BackgroundDialogue", ui.transform);
        var text = Text("DialogueText", ui.transform);
        text.gameObject.AddComponent<EmotionTextAnimator>().effects = Assets.Effects;
        var ddm = root.AddComponent<DynamicDialogueManager>();
        ddm.dialogueUI = ui;
        ddm.dialogueText = text;
        ddm.Set("backgroundDialogue", background.gameObject).Set("storyJournal", Assets.StoryJournal);
        // The dialogue UI is hidden only after its references have been handed to the manager.
        ui.SetActive(false);
    }

    static void GameManagerAndHud(Map m)
    {
        m.hud = UI("Interface", m.canvas.transform);
        // The three need bars are filled images, so their fill amounts appear in the screen
        // listing.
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
        // The clock reads its hour from the GameManager. UseItems shares the GameManager object,
        // where Player and HandsAndCooking look it up.
        timer.hour = gm;
        m.gameManager.AddComponent<UseItems>();
    }

    static void Player(Map m)
    {
        // A centre at 102.05 with a 2 m capsule puts the capsule's bottom at 101.05, 5 cm above
        // the ground's top at 101.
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
        // The mask is cast so the stored value is a LayerMask rather than the int that GetMask
        // returns.
        m.controller.Set("defaultSpeedMult", 1f).Set("groundLayers", (LayerMask)LayerMask.GetMask("Walkable"));
        // GroundCheck sits at the capsule's bottom, 1 m below the centre. Its 0.3 m trigger sphere
        // reaches down to y 100.75, so it overlaps the ground while the player stands.
        var feet = Go("GroundCheck", m.player.transform, new Vector3(0, -1, 0));
        var feetSphere = feet.AddComponent<SphereCollider>();
        feetSphere.isTrigger = true; feetSphere.radius = 0.3f;
        m.controller.Set("onGroundDetection", feet.AddComponent<OnGroundDetection>()).Set("slopePhysicMaterial", new PhysicsMaterial { name = "Slope" });
        m.player.AddComponent<PlayerWatch>();

        // UseItems was added in GameManagerAndHud, which therefore runs first. The hand and feet
        // points are offsets from the player's centre.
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
        // Starts 0.85 m above and 0.2 m ahead of the player's centre, at (0, 102.9, 0.2).
        m.camera.transform.position = m.player.transform.position + new Vector3(0, 0.85f, 0.2f);
    }

    static void PauseCanvas(Map m)
    {
        m.pause = UI("PauseMenu", m.canvas.transform);
        var menu = m.pause.AddComponent<MainMenu>();
        // Only one theme is given, so MenuFrame uses the first tint. Its Back button is looked up
        // further down.
        MenuFrame(menu, new[] { "Pause" });
        var buttons = UI("PauseButtons", m.pause.transform);
        var resume = Button("Resume", buttons.transform, "Resume");
        // Resume calls MainMenu.Resume first, then the button's own component resumes paused
        // sounds.
        resume.onClick.AddPersistentListener(menu, nameof(MainMenu.Resume));
        resume.onClick.AddPersistentListener(resume.gameObject.AddComponent<ResumeAllPausedSoundUIButton>(), nameof(ResumeAllPausedSoundUIButton.ResumeButtonMethod));
        // The Load and QuitGame buttons get their listeners in SaveAndSleep, once SaveManager and
        // OpenCanva exist.
        var load = Button("LoadSave", buttons.transform, "Load");
        Button("ToMenu", buttons.transform, "Main menu").onClick.AddPersistentListener(menu, nameof(MainMenu.LoadMenu));
        Button("QuitGame", buttons.transform, "Quit");

        var settings = UI("SettingsPanel", m.pause.transform, active: false);
        var open = Button("Settings", buttons.transform, "Settings");
        open.onClick.AddPersistentListener(buttons, nameof(GameObject.SetActive), false);
        open.onClick.AddPersistentListener(settings, nameof(GameObject.SetActive), true);
        // In the pause menu, Back leaves the settings and shows the pause buttons again.
        var back = m.pause.transform.Find("Back").GetComponent<Button>();
        back.onClick.AddPersistentListener(buttons, nameof(GameObject.SetActive), true);
        back.onClick.AddPersistentListener(settings, nameof(GameObject.SetActive), false);
        var ingame = settings.AddComponent<InGameSettings>();
        var audio = UI("AudioPanel", settings.transform);
        VolumeSliders(audio.transform);
        var controls = UI("ControlPanel", settings.transform, active: false);
        ControlButtons(controls.transform);
        ingame.Set("audioPanel", audio.transform).Set("controlPanel", controls.transform);
        // There are only two tabs; each one shows its own panel and hides the other.
        foreach (var (name, tab, other) in new[] { ("AudioTab", audio, controls), ("ControlsTab", controls, audio) })
        {
            var b = Button(name, settings.transform, name.Replace("Tab", ""));
            b.onClick.AddPersistentListener(tab, nameof(GameObject.SetActive), true);
            b.onClick.AddPersistentListener(other, nameof(GameObject.SetActive), false);
        }
        Button("ResetSettings", settings.transform, "Reset").onClick.AddPersistentListener(ingame, nameof(InGameSettings.ResetSettings));
        Button("SaveSettings", settings.transform, "Save").onClick.AddPersistentListener(ingame, nameof(InGameSettings.SaveSettings));
        // The menu is hidden only after the Back lookup and every listener are in place.
        // m.loadButton is kept for SaveAndSleep.
        m.pause.SetActive(false);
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
            // The listener name is built from the tab name, e.g. OpenCraftTab. The fields set are
            // lowercase, e.g. craftPanel and craftButton.
            b.onClick.AddPersistentListener(tabs, "Open" + name + "Tab");
            tabs.Set(name.ToLower() + "Panel", panel).Set(name.ToLower() + "Button", tab);
        }
        // TutoPanel was created in the loop above, so Find returns it.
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
        // The spawn point sits 1 m behind the trigger's back face. Example: for size 4, z = -4/2 -
        // 1 = -3, at a height of 1.05 m.
        var spawn = Go("SpawnPoint", root.transform, new Vector3(0, 1.05f, -size.z / 2 - 1));
        var prompt = Go("SleepPrompt", root.transform, new Vector3(0, 2, 0));
        prompt.AddComponent<TextMeshPro>().text = "[Q] Sleep";
        prompt.SetActive(false);
        root.GetComponent<SaveObject>().Set("playerSpawnPos", spawn.transform).Set("triggerBox", detection).Set("inputText", prompt);
    }

    static void SaveAndSleep(Map m)
    {
        var fade = UI("Fade", m.canvas.transform);
        // The fade starts fully transparent.
        fade.AddComponent<CanvasGroup>().alpha = 0;
        Image("Black", fade.transform);

        var save = Go("SaveManager").AddComponent<SaveManager>();
        // The pause menu's Load button loads through SaveManager.
        m.loadButton.onClick.AddPersistentListener(save, nameof(SaveManager.Load));
        // The pause menu after SaveManager: its Start reads the difficulty of the loaded save.
        m.openCanva = m.player.AddComponent<OpenCanva>();
        m.openCanva.Set("canvas", m.pause).Set("loadButton", m.loadButton);
        // The quit button is wired to the OpenCanva just added to the player.
        m.pause.transform.Find("PauseButtons/QuitGame").GetComponent<Button>().onClick.AddPersistentListener(m.openCanva, nameof(OpenCanva.QuitGame));
        m.items = Go("Items").transform;
        // Loose items from ItemsAround and the pond step go under Items; tents go under Tents.
        save.Set("itemsContainer", m.items).Set("tentsContainer", Go("Tents").transform).Set("tentPrefab", Assets.TentPrefab);

        var bed = Go("SleepPoint", null, new Vector3(6, 101, 6));
        Box("Bed", bed.transform, new Vector3(0, 0.25f, 0), new Vector3(2, 0.5f, 1));
        // The SaveObject must exist before SleepPlace, which looks it up.
        bed.AddComponent<SaveObject>();
        SleepPlace(bed, new Vector3(4, 4, 4));
    }

    static void Shelters(Map m)
    {
        // The chalet root has no collider. Its 10 x 5 x 10 trigger, centred 2 m up, detects when
        // the player is inside.
        var chaletGo = Box("Chalet", null, new Vector3(0, 101, 40), new Vector3(1, 1, 1), collider: false);
        var chalet = chaletGo.AddComponent<Chalet>();
        var inside = Go("Inside", chaletGo.transform, new Vector3(0, 2, 0));
        var trigger = inside.AddComponent<BoxCollider>();
        trigger.isTrigger = true; trigger.size = new Vector3(10, 5, 10);
        var detection = inside.AddComponent<InTriggerDetection>();
        // Two roof boards are tilted 30 degrees each way about z and meet over the centre at 6 m.
        // They become the chalet's snow colliders.
        var roof1 = Go("RoofLeft", chaletGo.transform, new Vector3(-2.5f, 6, 0)).AddComponent<BoxCollider>();
        roof1.size = new Vector3(5, 0.3f, 11);
        roof1.transform.rotation = Quaternion.Euler(0, 0, 30);
        var roof2 = Go("RoofRight", chaletGo.transform, new Vector3(2.5f, 6, 0)).AddComponent<BoxCollider>();
        roof2.size = new Vector3(5, 0.3f, 11);
        roof2.transform.rotation = Quaternion.Euler(0, 0, -30);
        chalet.snowColliders = new List<BoxCollider> { roof1, roof2 };
        chalet.Set("center", Go("Center", chaletGo.transform, new Vector3(0, 1, 0)).transform).Set("detection", detection);
        m.chalet = chalet;

        // The plane zone trigger, 16 x 6 x 20, reaches well past the 4 x 2 x 12 wreck on every
        // side.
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
        // Four camera stops that descend from 160 m to 104 m. Each point is turned to face (0,
        // 101, 10), just ahead of the player's start.
        var views = new[] { new Vector3(0, 160, -60), new Vector3(-30, 130, -20), new Vector3(0, 115, 20), new Vector3(0, 104, -4) };
        for (int i = 0; i < views.Length; i++)
        {
            var p = Go("Point" + i, points.transform, views[i]);
            p.transform.rotation = Quaternion.LookRotation(new Vector3(0, 101, 10) - views[i]);
        }
        var cinematic = Go("Cinematique");
        // TravelPointsList receives the parent object; its children Point0 to Point3 come in
        // travel order.
        cinematic.AddComponent<Cinematique>().Set("TravelPointsList", points.transform).Set("skybox", skybox);
        // The scene's test start, for MapGame played directly; the menu sets the state of a new or continued game.
        if (openedDirectly) cinematic.AddComponent<CinematiqueTestStart>();
    }

    static void Inventory(Map m)
    {
        // The inventory's 3D scene sits at y -50, far below the ground. Its own camera starts
        // disabled.
        var root3D = Go("Inventory3D", null, new Vector3(0, -50, 0));
        var camGo = Go("InventoryCamera", root3D.transform, new Vector3(0, 3.5f, -2.5f));
        var invCam = camGo.AddComponent<Camera>();
        invCam.enabled = false;
        // Looks down and forward from 3.5 m up and 2.5 m back, toward the slot grid.
        camGo.transform.rotation = Quaternion.LookRotation(new Vector3(0, -3.5f, 4.1f));

        m.inventory = Go("InventaireBag");
        var bag = m.inventory.AddComponent<InventaireBag>();
        bag.inventory3DRoot = root3D.transform;
        bag.inventoryCamera = invCam;
        bag.playerCamera = m.camera.transform;
        bag.cameraController = m.camera.GetComponent<CameraControllerPlayer>();
        var craftButton = Button("CraftButton", m.canvas.transform, "Craft");
        var endCraftButton = Button("EndCraftButton", m.canvas.transform, "Cancel");
        bag.buttonCraft = craftButton.gameObject;
        bag.buttonEndCraft = endCraftButton.gameObject;

        // One slot per SlotType value, in enum order.
        var types = System.Enum.GetValues(typeof(SlotType)).Cast<SlotType>().ToList();
        for (int i = 0; i < types.Count; i++)
        {
            // Six slots per row, 0.7 m apart. Example: i = 0 lies at x -1.75, i = 5 at 1.75, and i
            // = 6 starts the next row at z 0.7.
            var slotGo = Go("Slot_" + types[i], root3D.transform, new Vector3((i % 6) * 0.7f - 1.75f, 0, (i / 6) * 0.7f));
            var slot = slotGo.AddComponent<Slot>();
            slot.slotType = types[i];
            // Arrow slots hold 20 items; every other slot holds 10.
            slot.maxItem = types[i] == SlotType.ARROW ? 20 : 10;
            slot.visualRoot = Go("Visuals", slotGo.transform).transform;
            bag.slots.Add(slot);
        }

        // A trigger to the right of the grid, marked as the Outside drop zone.
        var outside = Box("Outside", root3D.transform, new Vector3(3.6f, 0.5f, 2), new Vector3(2, 3, 6));
        outside.GetComponent<BoxCollider>().isTrigger = true;
        outside.AddComponent<DropZone>().zoneType = DropZoneType.Outside;

        var tooltip = UI("Tooltip", m.canvas.transform);
        var ui = Go("InventoryUI").AddComponent<InventoryUI>();
        ui.panel = tooltip;
        ui.nameItem = Text("ItemName", tooltip.transform);
        ui.count = Text("ItemCount", tooltip.transform);
        ui.pressEat = Text("PressEat", tooltip.transform);
        ui.pressDrink = Text("PressDrink", tooltip.transform);
        ui.pressCraft = Text("PressCraft", tooltip.transform);
        ui.pressUse = Text("PressUse", tooltip.transform);

        var craftZone = Go("CraftZone").AddComponent<CraftZone>();
        // Crafted items are placed under CraftArea, in front of the first slot row.
        craftZone.Set("craftParent", Go("CraftArea", root3D.transform, new Vector3(-1.75f, 0.5f, -0.8f)).transform).Set("craftItemPrefab", Assets.CraftItemPrefab);
        var system = Go("CraftSysteme").AddComponent<CraftSysteme>();
        system.allRecipes = Assets.Recipes.ToList();
        system.journal = Assets.CraftJournal;
        var possible = UI("PossibleCrafts", m.canvas.transform);
        possible.AddComponent<PossibleCraftsUI>().Set("craftSystem", system).Set("possibleCraftsText", Text("PossibleCraftsText", possible.transform)).Set("panel", possible);
        m.crafter = Go("CraftZoneCrafter").AddComponent<CraftZoneCrafter>();
        m.crafter.craftSystem = system;
        m.crafter.dialogueQueue = m.dialogueQueue;
        m.crafter.thoughtsDialogue = Assets.Thoughts;
        // The Craft button calls TryCraft, and Cancel resets the craft zone.
        craftButton.onClick.AddPersistentListener(m.crafter, nameof(CraftZoneCrafter.TryCraft));
        endCraftButton.onClick.AddPersistentListener(craftZone, nameof(CraftZone.ResetCraft));
    }

    /// <summary>The craft book, the first-recipe page and the recipe marked discovered, under the journal's craft tab.</summary>
    static void CraftBook(Map m)
    {
        // CraftPanel comes from Journal, which must run before this step.
        var panel = m.journal.transform.Find("CraftPanel");
        var content = UI("Pages", panel);
        var book = panel.gameObject.AddComponent<RecipeCraftBook>();
        book.Set("craftJournal", Assets.CraftJournal).Set("contentParent", content.transform).Set("journalPagePrefab", Assets.JournalPagePrefab)
            .Set("allRecipes", Assets.Recipes.ToList());
        Button("CraftNext", panel, ">").onClick.AddPersistentListener(book, nameof(RecipeCraftBook.NextPage));
        Button("CraftPrevious", panel, "<").onClick.AddPersistentListener(book, nameof(RecipeCraftBook.PreviousPage));
        m.crafter.recipeCraftBook = book;

        var debug = Go("DebugDiscoverRecipe").AddComponent<DebugDiscoverRecipe>();
        debug.journal = Assets.CraftJournal;
        // First throws if no recipe is named Torch.
        debug.recipe = Assets.Recipes.First(r => r.displayName == "Torch");
        // A copy of the page prefab under the tutorial panel. CraftJournalUIManager drives it
        // through the JournalPageUI on the copy.
        var first = Object.Instantiate(Assets.JournalPagePrefab, m.journal.transform.Find("TutoPanel"));
        first.name = "FirstRecipe";
        var manager = Go("CraftJournalUIManager").AddComponent<CraftJournalUIManager>();
        manager.journal = Assets.CraftJournal;
        manager.allRecipes = Assets.Recipes.ToList();
        manager.pageUI = first.GetComponent<JournalPageUI>();
    }

    /// <summary>
    /// Things lying in reach of the player's start, on three rows of crates behind them: enough to make each craft
    /// recipe once and to cook each cooking recipe (fish and meat come from fishing and hunting), and a sleeping bag.
    /// </summary>
    static void ItemsAround(Map m)
    {
        var crates = Go("Crates");
        var rows = new[]
        {
            new[] { "stick", "stone", "fiber", "fiber", "clothe", "bagpack", "fiber", "bottle", "can", "berry", "rope" },
            new[] { "stick", "stick", "stick", "stick", "stick", "stick", "stick", "stick", "stick", "stone", "stone", "fiber", "rope" },
            new[] { "rope", "rope", "mushroom", "mushroom", "mushroom", "mushroom", "mushroom", "mushroom", "berry", "berry", "bagofsoup", "sleepingbag" },
        };
        for (int r = 0; r < rows.Length; r++)
            for (int i = 0; i < rows[r].Length; i++)
            {
                // Each row is centred on x 0 with 0.55 m spacing; an 11-item row spans -2.75 to
                // 2.75. The rows lie at z -2, -3.2 and -4.4, behind the start point.
                float x = (i - (rows[r].Length - 1) / 2f) * 0.55f, z = -2 - r * 1.2f;
                // Row 0's crates are named Crate0, Crate1 and so on; later rows get Crate1_0,
                // Crate2_0 and so on. The 1 m crates top out at 102, and each item starts at
                // 102.2.
                Box("Crate" + (r == 0 ? "" : r + "_") + i, crates.transform, new Vector3(x, 101.5f, z), new Vector3(0.5f, 1, 0.5f));
                Assets.Loose(rows[r][i], new Vector3(x, 102.2f, z), m.items);
            }
    }

    /// <summary>What UseItems places and equips, the bow's crosshair and props, and the cooking at a campfire.</summary>
    static void HandsAndCooking(Map m)
    {
        // The UseItems added in GameManagerAndHud also receives the prefabs it places and equips.
        var use = m.gameManager.GetComponent<UseItems>();
        use.tentObject = Assets.TentPrefab;
        use.torchObject = Assets.TorchPrefab;
        use.lightTorch = Assets.TorchLightPrefab;
        use.bowObject = Assets.BowPrefab;
        use.campfirebject = Assets.CampfirePrefab;
        use.fireVFXPrefab = Assets.FirePrefab;
        use.fishingrodeObject = Assets.FishingRodPrefab;
        use.trapObject = Assets.TrapPrefab;
        use.snowshoesObject = Assets.SnowshoePrefab;

        var cursor = UI("BowCursor", m.canvas.transform);
        UI("Left", cursor.transform);
        UI("Right", cursor.transform);
        cursor.SetActive(false);
        m.gameManager.GetComponent<GameManager>().cursorBow = cursor;
        var hand = use.handPlayer;
        // Small props without colliders in the player's hand, handed to the controller for the bow
        // animation.
        var bowProp = Box("BowProp", hand, Vector3.zero, Vector3.one * 0.1f, collider: false);
        var stringProp = Box("BowStringProp", hand, Vector3.zero, Vector3.one * 0.05f, collider: false);
        m.controller.Set("bowForAnim", bowProp).Set("bowStringForAnim", stringProp);

        UI("CookingPanel", m.canvas.transform, active: false);
        var recipes = Go("RecepieScript").AddComponent<RecepieScript>();
        recipes.database = Assets.Cooking;
        recipes.Set("cookingJournal", Assets.CookingJournal);

        // The food tray rides under the player's view. Its rig turns the tray's x axis to point up and ahead,
        // so closing (x - 1) slides it down and back, out of the view and of the rays that place things ahead.
        var rig = Go("TrayRig", m.camera.transform);
        var toward = Quaternion.FromToRotation(Vector3.right, new Vector3(0, 0.8f, 0.6f));
        rig.transform.localRotation = toward;
        // The offset is given in camera space: undoing the rig's turn first puts the tray 0.45 m
        // below and 1.1 m ahead of the camera.
        var tray = Go("InvFood", rig.transform, Quaternion.Inverse(toward) * new Vector3(0, -0.45f, 1.1f));
        var invFood = tray.AddComponent<InvFood>();
        var zones = Go("PlacementZones", tray.transform);
        // The zones undo the rig's turn, so their grid lies along the camera's own axes.
        zones.transform.localRotation = Quaternion.Inverse(toward);
        // One zone per food kind, leaving out the bagpack key.
        int kinds = Assets.ItemTable.Count(i => i.type == ItemType.FOOD && i.key != "bagpack");
        for (int i = 0; i < kinds; i++)
        {
            // Five zones per row, 0.32 m apart, so x runs from -0.64 to 0.64. Zones are named by
            // their index and placed on the Cooking layer.
            var zone = Go(i.ToString(), zones.transform, new Vector3((i % 5) * 0.32f - 0.64f, 0, (i / 5) * 0.32f), layer: "Cooking");
            var zoneBox = zone.AddComponent<BoxCollider>();
            zoneBox.size = new Vector3(0.3f, 0.05f, 0.3f);
            zoneBox.isTrigger = true;
            var number = Box("Count", zone.transform, new Vector3(0.12f, 0.05f, 0.12f), Vector3.one * 0.05f, collider: false);
            zone.AddComponent<InvFoodZone>().Set("numberDisplayZone", number);
        }
        // The cook and reset boxes sit beside the grid at x 1.0, both as triggers on the Cooking
        // layer.
        var cook = Box("CookButton", zones.transform, new Vector3(1.0f, 0, 0.16f), new Vector3(0.25f, 0.05f, 0.15f), layer: "Cooking");
        var reset = Box("ResetButton", zones.transform, new Vector3(1.0f, 0, 0.4f), new Vector3(0.25f, 0.05f, 0.15f), layer: "Cooking");
        cook.GetComponent<BoxCollider>().isTrigger = reset.GetComponent<BoxCollider>().isTrigger = true;
        invFood.Set("cookButton", cook).Set("resetButton", reset);

        var recipePanel = m.journal.transform.Find("RecipePanel");
        var content = UI("Pages", recipePanel);
        var book = recipePanel.gameObject.AddComponent<CookingRecipeBook>();
        book.Set("cookingJournal", Assets.CookingJournal).Set("database", Assets.Cooking).Set("contentParent", content.transform).Set("pagePrefab", Assets.CookingPagePrefab);
        Button("RecipeNext", recipePanel, ">").onClick.AddPersistentListener(book, nameof(CookingRecipeBook.NextPage));
        Button("RecipePrevious", recipePanel, "<").onClick.AddPersistentListener(book, nameof(CookingRecipeBook.PreviousPage));
        // The recipe tab already opens its panel through JournalTabsUI; this extra listener also
        // refreshes the book on each click.
        m.journal.transform.Find("Tabs/RecipeTab").GetComponent<Button>().onClick.AddPersistentListener(book, nameof(CookingRecipeBook.RefreshBook));
    }

    static void StandPondAndRepairs(Map m)
    {
        var stand = Box("PanStand", null, new Vector3(-1.8f, 101.5f, 2.5f), new Vector3(0.6f, 1, 0.6f));
        Assets.Prompt(stand.transform, "Prompt", 1.2f);
        var addon = stand.AddComponent<Cook_Addon>();
        // Each of the stand's two prompt texts comes with the Cook_Addon method named right after
        // it.
        Assets.Interactable(stand, "[E] Put the frying pan", addon, nameof(Cook_Addon.CanPlayerPlacePot), "[E] Take the frying pan", addon, nameof(Cook_Addon.CanPlayerPickupPot));
        Assets.Loose("fryingpan", new Vector3(-2.6f, 101.2f, 1), m.items);

        // The pond's 0.2 m slab, centred at 100.95, rises to 101.05, 5 cm above the ground.
        Box("Pond", null, new Vector3(15, 100.95f, 15), new Vector3(6, 0.2f, 6));
        var edge = Go("PondEdge", null, new Vector3(15, 102, 15));
        var edgeBox = edge.AddComponent<BoxCollider>();
        // The 9 x 9 trigger reaches 1.5 m past each side of the 6 x 6 pond.
        edgeBox.isTrigger = true; edgeBox.size = new Vector3(9, 3, 9);
        var detection = edge.AddComponent<InterractableDetection>();
        var prompt = Go("FishPrompt", edge.transform, new Vector3(0, 1.5f, 0));
        prompt.AddComponent<TextMeshPro>().text = "[E] Fish";
        var fishingUI = UI("FishingUI", m.canvas.transform);
        Image("tensionMeter", fishingUI.transform, Sprite("TensionMeter"), filled: true);
        Image("fish", fishingUI.transform, Sprite("Fish"));
        var game = edge.AddComponent<FishMiniGame>();
        game.thoughtsDialogue = Assets.Thoughts;
        game.Set("waterParticle", Go("Splash", edge.transform).AddComponent<ParticleSystem>());
        // The mini game starts disabled. It and FishingPond each hold a reference to the other.
        game.enabled = false;
        var fishingPond = edge.AddComponent<FishingPond>();
        fishingPond.game = game;
        fishingPond.Set("inputText", prompt).Set("triggerBox", detection);
        game.Set("fishingPond", fishingPond);

        // The radio station needs a radio and a rope, and the mast needs an antenna. Their loose
        // parts lie well away from both.
        Repairable("RadioStation", new Vector3(-10, 101, 10), new[] { "radio", "rope" }, m);
        Repairable("AntennaMast", new Vector3(-14, 101, 14), new[] { "antenna" }, m);
        Assets.Loose("radio", new Vector3(-24, 101.2f, 8), m.items);
        Assets.Loose("antenna", new Vector3(-6, 101.2f, 30), m.items);
    }

    static void Repairable(string name, Vector3 at, string[] parts, Map m)
    {
        // The 1 m box is raised half a metre so it stands on the given point.
        var root = Box(name, null, at + new Vector3(0, 0.5f, 0), new Vector3(1, 1, 1));
        var repair = root.AddComponent<RepairableItem>();
        var zone = Go("RepairZone", root.transform);
        var box = zone.AddComponent<BoxCollider>();
        box.isTrigger = true; box.size = new Vector3(4, 3, 4);
        var detection = zone.AddComponent<InterractableDetection>();
        var prompt = Go("RepairPrompt", root.transform, new Vector3(0, 1.5f, 0));
        prompt.AddComponent<TextMeshPro>().text = "[E] Repair";
        var spawnable = new List<Transform>();
        var needs = new List<PartRequirement>();
        // Parts and requirements are added in the same order, so index i of spawnableParts matches
        // index i of partsRequirements. The part boxes stack 0.2 m apart from 0.6 m up and start
        // hidden.
        for (int i = 0; i < parts.Length; i++)
        {
            var part = Box("Part_" + parts[i], root.transform, new Vector3(0, 0.6f + i * 0.2f, 0), Vector3.one * 0.4f, collider: false);
            part.SetActive(false);
            spawnable.Add(part.transform);
            needs.Add(new PartRequirement { requiredItem = Assets.Item(parts[i]) });
        }
        repair.thoughtsDialogue = Assets.Thoughts;
        repair.dialogueQueue = m.dialogueQueue;
        repair.Set("spawnableParts", spawnable).Set("partsRequirements", needs).Set("triggerBox", detection).Set("inputText", prompt);
    }

    static void Animals(Map m)
    {
        Object.Instantiate(Assets.RabbitPrefab, new Vector3(20, 101.2f, -20), Quaternion.identity).name = "Rabbit";
        Object.Instantiate(Assets.WolfPrefab, new Vector3(-20, 101.45f, -25), Quaternion.identity).name = "Wolf";
        var spawner = Go("RabbitSpawner", null, new Vector3(30, 101, -30)).AddComponent<Spawner>();
        // The spawner keeps up to 5 rabbits within 8 m, one every 3 seconds, on the Walkable
        // layer.
        spawner.Set("spawnables", new List<Spawner.SpawnEntry> { new Spawner.SpawnEntry { prefab = Assets.RabbitPrefab, weight = 1 } })
            .Set("numberConcurrentEntities", 5).Set("areaRadius", 8f).Set("timeInBetween", 3f).Set("groundLayer", (LayerMask)LayerMask.GetMask("Walkable"));
    }

    /// <summary>Story zones along the way from the crash to the chalet, the story book, the audio zones and the audio check.</summary>
    static void StoryAndSounds(Map m)
    {
        var panel = m.journal.transform.Find("StoryPanel");
        var content = UI("Pages", panel);
        var book = panel.gameObject.AddComponent<StoryBookUI>();
        book.Set("storyJournal", Assets.StoryJournal).Set("storyDialogueSource", Assets.Thoughts).Set("contentParent", content.transform)
            .Set("storyPagePrefab", Assets.StoryPagePrefab);
        Button("StoryNext", panel, ">").onClick.AddPersistentListener(book, nameof(StoryBookUI.NextPage));
        Button("StoryPrevious", panel, "<").onClick.AddPersistentListener(book, nameof(StoryBookUI.PreviousPage));
        // DynamicDialogueManager shares the Dialogue object with the queue, which is how it is
        // reached here.
        m.dialogueQueue.GetComponent<DynamicDialogueManager>().Set("storyBookUI", book);

        var zones = Go("StoryZones");
        // Eight beats along z from 0 to 40; the last lies at the chalet's z.
        var beats = new[] { (StoryEvent.PlaneCrash, 0f), (StoryEvent.FoundRadio, 8f), (StoryEvent.Mission, 13f), (StoryEvent.BloodOnFloor, 18f),
            (StoryEvent.Animals, 23f), (StoryEvent.Stats, 28f), (StoryEvent.Chalet, 32f), (StoryEvent.InChalet, 40f) };
        foreach (var (ev, z) in beats)
        {
            var zone = Go("Story_" + ev, zones.transform, new Vector3(0, 102, z));
            var box = zone.AddComponent<BoxCollider>();
            // The crash zone is 6 m deep and the others 3 m, so no two zones overlap. Example: the
            // crash zone spans z -3 to 3, and the next spans 6.5 to 9.5.
            box.isTrigger = true; box.size = new Vector3(8, 4, ev == StoryEvent.PlaneCrash ? 6 : 3);
            zone.AddComponent<StoryZone>().storyEvent = ev;
            zone.AddComponent<StoryTrigger>().storyDialogueAsset = Assets.Thoughts;
        }

        AudioZone("CrowZone", new Vector3(8, 102, -8), AudioData.Type.ONESHOT, "Crow_SFX");
        AudioZone("StreamZone", new Vector3(15, 102, 15), AudioData.Type.EVENT_INSTANCE, "Stream_Ambiance");

        var check = Go("AudioCheck").AddComponent<TestingScript>();
        check.soName = "InterfaceEvents"; check.soundName = "Click_Interface"; check.type = TestingScript.TestEnum.ONESHOT;

        var thoughts = Go("PlayerThoughts");
        var player = thoughts.AddComponent<PlayerThoughts>();
        player.thoughtsDialogue = Assets.Thoughts;
        player.dialogueQueue = m.dialogueQueue;
        // PlayerStatusDialogue speaks through the PlayerThoughts on the same object.
        thoughts.AddComponent<PlayerStatusDialogue>().thoughts = player;
    }

    static void AudioZone(string name, Vector3 at, AudioData.Type type, string eventName)
    {
        var zone = Go(name, null, at);
        var box = zone.AddComponent<BoxCollider>();
        box.isTrigger = true; box.size = new Vector3(6, 4, 6);
        // The path is the first event key that contains the name, so a name found in several keys
        // picks the first. First throws when no key contains it. Both zones take their event list
        // from AmbianceEvents.
        var path = Assets.Events.Keys.First(p => p.Contains(eventName));
        zone.AddComponent<AudioTriggerZone>().audioData = new AudioData
        {
            type = type, fmodEventSO = Assets.EventLists["AmbianceEvents"], reference = Assets.Events[path], referenceName = eventName,
        };
    }

    /// <summary>A slope, a lantern to look at and use, the watch and compass, chunks, sliced rocks, scattered nature and small behaviours.</summary>
    static void World(Map m)
    {
        // On the Walkable layer, which matches the controller's groundLayers mask; the slope is
        // tilted 15 degrees about x.
        var slope = Box("Slope", null, new Vector3(-12, 101.5f, -12), new Vector3(6, 1, 12), layer: "Walkable");
        slope.transform.rotation = Quaternion.Euler(-15, 0, 0);

        var lantern = Box("Lantern", null, new Vector3(3, 101.4f, -1), new Vector3(0.4f, 0.8f, 0.4f));
        // With the scale set back to one, the collider holds the 0.4 x 0.8 x 0.4 size directly.
        // The offsets of the children added below are then plain metres.
        lantern.transform.localScale = Vector3.one;
        lantern.GetComponent<BoxCollider>().size = new Vector3(0.4f, 0.8f, 0.4f);
        var glow = Go("Glow", lantern.transform, new Vector3(0, 0.5f, 0)).AddComponent<Light>();
        glow.enabled = false;
        Assets.Prompt(lantern.transform, "PromptE", 1.0f);
        Assets.Prompt(lantern.transform, "PromptA", 1.3f);
        var zone = Go("Zone", lantern.transform);
        var zoneBox = zone.AddComponent<BoxCollider>();
        // The interaction zone is centred 3 m along x from the lantern and measures 5 x 4 x 6.
        zoneBox.center = new Vector3(3, 0, 0); zoneBox.size = new Vector3(5, 4, 6);
        zone.AddComponent<InterractZone>();
        // Called without prompt texts; the returned G_Interract gets its four actions set below.
        var g = Assets.Interactable(lantern, null, null, null);
        // Builds an E action that switches the glow and passes the same flag to
        // ChangeActivationTo_E, so lighting and putting out alternate.
        InteractionData Toggle(string text, bool on)
        {
            var d = new InteractionData { text = text, onInteract = new UnityEngine.Events.UnityEvent() };
            d.onInteract.AddPersistentListener(glow, "set_enabled", on);
            d.onInteract.AddPersistentListener(g, nameof(G_Interract.ChangeActivationTo_E), on);
            return d;
        }
        g.Set("LogoTextActionE1", Toggle("[E] Light the lantern", true)).Set("LogoTextActionE2", Toggle("[E] Put it out", false));
        // The Q pair works the same way through ChangeActivationTo_A: true to look closer, false
        // to step back.
        var a1 = new InteractionData { text = "[Q] Look closer", onInteract = new UnityEngine.Events.UnityEvent() };
        a1.onInteract.AddPersistentListener(g, nameof(G_Interract.ChangeActivationTo_A), true);
        var a2 = new InteractionData { text = "[Q] Step back", onInteract = new UnityEngine.Events.UnityEvent() };
        a2.onInteract.AddPersistentListener(g, nameof(G_Interract.ChangeActivationTo_A), false);
        g.Set("LogoTextActionA1", a1).Set("LogoTextActionA2", a2);

        var watch = UI("WristWatch", m.canvas.transform);
        var manager = watch.AddComponent<WatchManager>();
        foreach (var name in new[] { "TimePanel", "CompassPanel", "MapPanel" })
        {
            // Only the time panel starts shown, and manager.panels keeps the order Time, Compass,
            // Map.
            var panel = UI(name, watch.transform, active: name == "TimePanel");
            Text("Title", panel.transform, name.Replace("Panel", ""));
            manager.panels.Add(panel);
        }
        var compass = watch.transform.Find("CompassPanel").gameObject.AddComponent<Compass>();
        compass.player = m.player.transform;
        compass.needle = Image("Needle", watch.transform.Find("CompassPanel"), Sprite("Needle")).rectTransform;
        Button("WatchNext", watch.transform, ">").onClick.AddPersistentListener(manager, nameof(WatchManager.ChangeModeWhatchNext));
        Button("WatchBack", watch.transform, "<").onClick.AddPersistentListener(manager, nameof(WatchManager.ChangeModeWhatchBack));
        m.player.GetComponent<PlayerWatch>().watch = watch;

        // A chunk far from the play area, with two Dig holders 50 m apart. Each holder has a
        // hidden particle emitter on the Particles layer.
        var chunk = Go("Chunk_1_2", null, new Vector3(600, 101, 1750));
        chunk.AddComponent<ChunkSwitch>();
        for (int i = 0; i < 2; i++)
        {
            var holder = Go("Dig" + i, chunk.transform, new Vector3(i * 50, 0, 0));
            var emitter = Go("DigPaticlesEmitterPrefab", holder.transform, layer: "Particles");
            emitter.AddComponent<ParticleSystem>();
            emitter.SetActive(false);
        }

        var rocks = Go("Rocks", null, new Vector3(0, 100, 0));
        var slicer = rocks.AddComponent<MeshSlicer>();
        slicer.Set("playerTransform", m.player.transform);
        var rockBed = Go("RockBed", rocks.transform);
        rockBed.AddComponent<MeshFilter>().sharedMesh = Assets.Grid(1400, 7);
        rockBed.AddComponent<MeshRenderer>().sharedMaterial = Mat("Rock");
        // SliceAndSave runs during the build, after the player transform and the 1400-by-7 grid
        // mesh are in place.
        slicer.SliceAndSave();

        var terrainGo = Go("Terrain", null, new Vector3(210, 100.9f, -50), layer: "Walkable");
        var terrain = terrainGo.AddComponent<Terrain>();
        terrain.terrainData = Assets.Hills;
        // The terrain and its collider share the same terrain data.
        terrainGo.AddComponent<TerrainCollider>().terrainData = Assets.Hills;
        var spawner = Go("Nature").AddComponent<NatureSpawner>();
        spawner.surfaceType = SurfaceType.Terrain;
        spawner.terrain = terrain;
        spawner.spawnRules = Assets.NatureRules.Select(a => new SpawnRule { assetConfig = a }).ToList();
        // Generate runs during the build, after the terrain and the spawn rules are set.
        spawner.Generate();
        Go("SplatmapExport").AddComponent<ExportSplatmapRGB>().terrain = terrain;

        var beacon = Go("Beacon", null, new Vector3(-6, 103, 0));
        var beaconLight = Go("BeaconLight", beacon.transform).AddComponent<Light>();
        beacon.AddComponent<StrobingLight>().Set("light", beaconLight).Set("frequency", 2f);
        Box("Windmill", null, new Vector3(-8, 103, 4), Vector3.one).AddComponent<Rotate>();
        var post = Box("Post", null, new Vector3(-8, 101.5f, -4), new Vector3(0.3f, 1, 0.3f));
        Box("Stake", post.transform, new Vector3(0, 0.5f, 0), Vector3.one, collider: false).AddComponent<DigDown>();

        var signal = Go("Signal", null, new Vector3(-6, 101, -2));
        var flag = Go("Flag", signal.transform);
        var smoke = Go("Smoke", signal.transform);
        smoke.SetActive(false);
        // At start, DisableObjectOnStart hides the flag and shows the smoke; at the end it does
        // the reverse. ExecuteOnEnable sets the beacon light to intensity 3 at start and 1 at the
        // end.
        signal.AddComponent<DisableObjectOnStart>().Set("objectsToInactiveOnStart", new List<GameObject> { flag })
            .Set("objectsToActiveOnStart", new List<GameObject> { smoke }).Set("objectsToInactiveOnEnd", new List<GameObject> { smoke })
            .Set("objectsToActiveOnEnd", new List<GameObject> { flag });
        var onEnable = signal.AddComponent<ExecuteOnEnable>();
        var started = new UnityEngine.Events.UnityEvent();
        started.AddPersistentListener(beaconLight, "set_intensity", 3f);
        var ended = new UnityEngine.Events.UnityEvent();
        ended.AddPersistentListener(beaconLight, "set_intensity", 1f);
        onEnable.Set("executeOnStart", started).Set("executeOnEnd", ended);
    }

    /// <summary>The sky pivot with the sun, the moon and the day and night volumes, the fog, the snow, and the post effects.</summary>
    static void SkyWeatherAndEffects(Map m)
    {
        var volumes = Go("SkyVolumes");
        // Creates a named object that holds a Volume using the given profile.
        Volume Vol(string name, Transform parent, VolumeProfile profile)
        {
            var v = Go(name, parent).AddComponent<Volume>();
            v.sharedProfile = profile;
            return v;
        }
        var day = Vol("DayVolume", volumes.transform, Asset<VolumeProfile>("DayProfile"));
        var night = Vol("NightVolume", volumes.transform, Asset<VolumeProfile>("NightProfile"));
        // Night starts at weight 0, so only the day profile applies at first.
        night.weight = 0;

        var pivot = Go("SkyPivot");
        var sky = pivot.AddComponent<SkyCycle>();
        sky.sun = Go("Sun", pivot.transform).AddComponent<Light>();
        sky.moon = Go("Moon", pivot.transform).AddComponent<Light>();
        sky.sun.type = sky.moon.type = LightType.Directional;
        sky.dayVolume = day; sky.nightVolume = night;
        // The day and night curves mirror each other, summing to 1 at every key. Day is full from
        // 0.1 to 0.4; night is full from 0.5 to 1.
        sky.dayCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.1f, 1), new Keyframe(0.4f, 1), new Keyframe(0.5f, 0), new Keyframe(1, 0));
        sky.nightCurve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(0.1f, 0), new Keyframe(0.4f, 0), new Keyframe(0.5f, 1), new Keyframe(1, 1));
        // The sun peaks at 3 at 0.25 and is 0 from 0.5 onward. The moon peaks at 0.5 at 0.75 and
        // is 0.3 at both ends.
        sky.sunIntensity = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.25f, 3), new Keyframe(0.5f, 0), new Keyframe(1, 0));
        sky.moonIntensity = new AnimationCurve(new Keyframe(0, 0.3f), new Keyframe(0.5f, 0), new Keyframe(0.75f, 0.5f), new Keyframe(1, 0.3f));

        var fogProfile = Asset<VolumeProfile>("FogProfile");
        // Fog starts with a mean free path of 60, the same as targetFog below, so the weather
        // starts at its target.
        fogProfile.Add<Fog>(true).meanFreePath.value = 60;
        var weather = Go("Weather").AddComponent<weatherCycle>();
        weather.globalVolume = Vol("GlobalVolume", null, fogProfile);
        weather.targetFog = 60;

        var blizzard = Go("Blizzard");
        var vfx = blizzard.AddComponent<UnityEngine.VFX.VisualEffect>();
        // Snow gets the chalet built by Shelters and a blizzard intensity of 30.
        blizzard.AddComponent<Snow>().Set("chalets", new List<Chalet> { m.chalet }).Set("blizzardIntensity", 30f);
        var lighting = blizzard.AddComponent<SnowLighting>();
        lighting.Set("snow", vfx);
        lighting.lightingCurve = new AnimationCurve(new Keyframe(0, 0.2f), new Keyframe(0.5f, 1), new Keyframe(1, 0.2f));
        var snowCam = Go("SnowCamera").AddComponent<Camera>();
        // An orthographic size of 50 is half the view's height, so the snow camera covers 100 m.
        snowCam.orthographic = true; snowCam.orthographicSize = 50;
        snowCam.gameObject.AddComponent<CameraSnow>();

        var effects = Go("PlayerEffects").AddComponent<PlayerEffectManager>();
        var breath = Go("Breath", m.camera.transform, new Vector3(0, -0.1f, 0.4f));
        breath.AddComponent<ParticleSystem>();
        // The effect manager gets the sky volumes' parent and the breath particles in front of the
        // camera.
        effects.Set("volumeParent", volumes).Set("breathObject", breath);

        var postProfile = Asset<VolumeProfile>("PostProfile");
        // The first vignette is on, the second off, and SimpleFX_Template runs at intensity 0.2.
        postProfile.Add<Vignette>(true).toggle.value = true;
        postProfile.Add<Vignette2>(true).toggle.value = false;
        postProfile.Add<SimpleFX_Template>(true).intensity.value = 0.2f;
        Vol("PostVolume", null, postProfile);
        var postFX = Go("PostFX").AddComponent<PostFX>();
        postFX.Set("vignettage", Mat("Vignettage"));
    }
}
