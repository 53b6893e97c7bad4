/*
 * Drives the menu and game scenes through the Play harness to check the front end. It covers the
 * shared menu theme, moving between panels, and the four save slots from new game to continue to
 * delete. It also checks settings that apply, reset per tab and persist, key rebinding, the pause
 * menu and its sounds, the load button's difficulty rule and the dropdown sample. Persistence is
 * tested by opening a new Play on the same folder, which must read back what the earlier one
 * saved.
 */
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
    [Fact]
    public void TheMenuAppliesOneThemeToEveryPanelOpensPanelsAndQuits()
    {
        using var play = new Play("Menu");
        string bg = Play.Named("Background").transform.Find("Image").GetComponent<Image>().sprite.name;
        // The theme is the background sprite name with "Background" removed, so a background named
        // BackgroundX requires MaskX and LogoX.
        string theme = bg.Replace("Background", "");
        Assert.Equal("Mask" + theme, Play.Named("Background").transform.Find("Mask").GetComponent<Image>().sprite.name);
        Assert.Equal("Logo" + theme, Play.Named("Title").GetComponent<Image>().sprite.name);
        // Every button shares one highlight colour, which later also holds for the option tabs.
        Color tint = Play.Named("Back").GetComponent<Button>().colors.highlightedColor;
        Assert.Equal(tint, Play.Named("Options").GetComponent<Button>().colors.highlightedColor);

        play.Do("click Options");
        // Options opens with the Audio tab by default and hides the other two tabs.
        Assert.True(Play.Shown("OptionsPanel"));
        Assert.False(Play.Shown("MainPanel"));
        Assert.True(Play.Shown("AudioPanel"));
        Assert.False(Play.Shown("ControlsPanel") || Play.Shown("FontPanel"));
        Assert.Equal(tint, Play.Named("AudioTab").GetComponent<Button>().colors.highlightedColor);
        foreach (var panel in new[] { "OptionsPanel", "CreditsPanel", "PlayPanel" })
        {
            // Each panel is opened if needed; on the Play panel a slot is chosen first. Escape
            // must then return to the main panel, and the following e press must not open the mode
            // choice.
            if (!Play.Shown(panel)) play.Do("click " + panel.Replace("Panel", ""));
            if (panel == "PlayPanel") play.Do("click Slot2");
            play.Do("key escape", "key e");
            Assert.True(Play.Shown("MainPanel"));
            Assert.False(Play.Shown(panel));
            Assert.False(Play.Shown("ModeChoosePanel"));
        }
        play.Do("click Credits", "click Back");
        Assert.False(Play.Shown("CreditsPanel"));
        Assert.True(Play.Shown("MainPanel"));
        // The main menu theme keeps playing throughout this navigation.
        Assert.Contains(FMODUnity.RuntimeManager.Instances, i => i.path.EndsWith("MainMenuTheme") && i.state == FMOD.Studio.PLAYBACK_STATE.PLAYING);
        Assert.False(Engine.QuitRequested);
        // Quit only raises the engine's quit request.
        play.Do("click Quit");
        Assert.True(Engine.QuitRequested);
        Assert.Empty(play.Errors);
    }

    [Fact]
    public void AnEmptySlotStartsANewGameAUsedOneContinuesAndADeletedOneStartsOver()
    {
        using var play = new Play("Menu");
        play.Do("click Play", "screen");
        // A fresh folder shows all four slots with the EmptySave sprite.
        Assert.Equal(4, Enumerable.Range(1, 4).Count(n => Play.Named("Slot" + n).GetComponent<Image>().sprite.name == "EmptySave"));
        play.Do("click Slot2", "click PlaySave");
        // An empty slot leads to the mode choice, and the state is already CINEMATIC.
        Assert.True(Play.Shown("ModeChoosePanel"));
        Assert.Equal(GameManager.GAME_STATE.CINEMATIC, GameManager.GameState);
        play.Do("click Normal");
        Assert.True(Play.Shown("LoadingScreen"));
        play.Do("wait 0.2");
        Assert.Equal("MapGame", Engine.ActiveScene);
        // The Normal mode is stored as Difficulty 2.
        Assert.Equal(2, PlayerPrefs.GetInt("Difficulty"));
        Assert.Equal(GameManager.GAME_STATE.CINEMATIC, GameManager.GameState);
        play.SkipCinematic().Do("wait 0.2");
        // The slot 2 save file exists only after the cinematic has been skipped and a short wait
        // has passed.
        Assert.True(File.Exists(Path.Combine(play.Slot(2), "saveData.json")));
        // 61 is set as a marker that must survive the save and the reload.
        GameManager.instance.ThirstPoints = 61;
        Object.FindAnyObjectByType<SaveManager>().Save();

        play.Do("key escape", "click ToMenu");
        Assert.Equal("Menu", Engine.ActiveScene);
        play.Do("click Play");
        Assert.Contains("image Slot2 picture", play.Screen);
        play.Do("click Slot2", "click PlaySave");
        // A used slot skips the mode choice and goes straight to PLAY, restoring thirst to 61.
        Assert.Equal(GameManager.GAME_STATE.PLAY, GameManager.GameState);
        play.Do("wait 0.2");
        Assert.Equal("MapGame", Engine.ActiveScene);
        Assert.Equal(GameManager.GAME_STATE.PLAY, GameManager.GameState);
        Assert.Equal(61f, GameManager.instance.ThirstPoints);

        // Pressing f on a selected slot opens the delete confirmation naming that slot.
        play.Do("key escape", "click ToMenu", "click Play", "click Slot2", "key f");
        Assert.True(Play.Shown("RaycastStopDeletion"));
        Assert.Contains("text RaycastStopDeletion/DeleteText: \"Slot 2\"", play.Screen);
        play.Do("click ConfirmDelete");
        // Confirming removes the slot folder and resets the sprite, so PlaySave then starts a new
        // game again.
        Assert.False(Directory.Exists(play.Slot(2)));
        Assert.False(Play.Shown("RaycastStopDeletion"));
        Assert.Equal("EmptySave", Play.Named("Slot2").GetComponent<Image>().sprite.name);
        play.Do("click PlaySave");
        Assert.True(Play.Shown("ModeChoosePanel"));
        Assert.Empty(play.Errors);
    }

    [Fact]
    public void OptionsChangeSaveApplyToPlayingSoundsAndLoadAtTheNextStart()
    {
        using var play = new Play("Menu");
        // The folder is shared by the later Play instances, which must read back what this one
        // saves.
        string folder = play.Folder;
        {
            Assert.False(File.Exists(Path.Combine(folder, "Saves", "settings.json")));
            play.Do("click Options", "slide MusicVolume 0.3", "slide SFXVolume 0.8", "click ControlsTab", "slide MouseSensitivity 0.5");
            Assert.Contains("text MouseSensitivity/Indicator: \"0.5\"", play.Screen);
            play.Do("click FontTab", "slide SizeSlider 0.5", "click OrangeButton");
            Assert.Equal(0.3f, AudioManager.MusicVolume);
            Assert.Equal(0.5f, GameManager.MouseSensitivity);
            // The size slider at 0.5 gives a text size of 35, applied to the colour buttons'
            // labels.
            Assert.Equal(35f, GameManager.TextSize);
            Assert.Equal(35f, Play.Named("OrangeButton").GetComponentInChildren<TMP_Text>().fontSize);
            Assert.NotEqual(Color.white, Play.Named("OrangeButton").GetComponentInChildren<TMP_Text>().color);
            // The music volume reaches the playing theme only when options are left with escape,
            // which also writes settings.json.
            Assert.Equal(1f, Play.Volume("MainMenuTheme"));
            play.Do("key escape");
            Assert.Equal(0.3f, Play.Volume("MainMenuTheme"));
            Assert.Contains("\"music\": 0.3", File.ReadAllText(Path.Combine(folder, "Saves", "settings.json")));

            // Reset only affects the current tab: the audio reset sets music to 0.5 but leaves
            // sensitivity at 0.5. The font reset gives size 25 and white, and only the controls
            // reset sets sensitivity to 0.17.
            play.Do("click Options", "click AudioTab", "click ResetSettings");
            Assert.Equal(0.5f, AudioManager.MusicVolume);
            Assert.Equal(0.5f, GameManager.MouseSensitivity);
            play.Do("click FontTab", "click ResetSettings");
            Assert.Equal(25f, GameManager.TextSize);
            Assert.Equal(Color.white, GameManager.TextColor);
            Assert.Equal(0.5f, GameManager.MouseSensitivity);
            play.Do("click ControlsTab", "click ResetSettings");
            Assert.Equal(0.17f, GameManager.MouseSensitivity);
            // Only the music volume is changed again before saving, so the next start should load
            // 0.3 together with the reset sensitivity of 0.17.
            play.Do("click AudioTab", "slide MusicVolume 0.3", "click SaveSettings");
        }
        using (var again = new Play("Menu", folder: folder))
        {
            Assert.Equal(0.3f, AudioManager.MusicVolume);
            Assert.Equal(0.3f, Play.Volume("MainMenuTheme"));
            Assert.Equal(0.17f, GameManager.MouseSensitivity);
        }
        // The before callback sets the volume to 1 ahead of loading, so reading 0.3 shows that the
        // game scene reloads the saved settings.
        using (var game = new Play("MapGame", folder: folder, before: () => AudioManager.MusicVolume = 1))
            Assert.Equal(0.3f, AudioManager.MusicVolume);
    }

    [Fact]
    public void RebindingWarnsOnDuplicatesResetsAndKeepsThePauseKeyWorking()
    {
        using var play = new Play("Menu");
        play.Do("click Options", "click ControlsTab", "click ForwardKey", "key upArrow");
        Assert.Contains("text ForwardKey/Key: \"Up Arrow\"", play.Screen);
        // Forward is the Move action's binding at index 1, and its effective path follows the
        // rebind.
        Assert.Equal("<Keyboard>/upArrow", InputSystem.actions.FindAction("Move").bindings[1].effectivePath);
        Assert.DoesNotContain("image Warn", play.Screen);
        // Binding Jump to E creates a clash, and both clashing entries are flagged, which gives
        // two warnings.
        play.Do("click JumpKey", "key e");
        Assert.Equal(2, play.Screen.Split('\n').Count(l => l.StartsWith("image Warn")));
        // The controls reset restores W and Space and clears the warnings.
        play.Do("click ControlsTab", "click ResetSettings");
        Assert.Contains("text ForwardKey/Key: \"W\"", play.Screen);
        Assert.Contains("text JumpKey/Key: \"Space\"", play.Screen);
        Assert.DoesNotContain("image Warn", play.Screen);

        play.Do("click PauseKey", "key k");
        Assert.Contains("text PauseKey/Key: \"K\"", play.Screen);
        // After the pause key is rebound, the Escape action stays enabled, so pausing still works.
        Assert.True(InputSystem.actions.FindAction("Escape").enabled);
        play.Do("click SaveSettings");

        using var game = new Play("MapGame", folder: play.Folder);
        // In a game using the saved settings, K toggles between PAUSE and PLAY.
        game.SkipCinematic().Do("key k");
        Assert.Equal(GameManager.GAME_STATE.PAUSE, GameManager.GameState);
        game.Do("key k");
        Assert.Equal(GameManager.GAME_STATE.PLAY, GameManager.GameState);
    }

    [Fact]
    public void ThePauseMenuFreezesTheGameAndItsSoundsAndResumesThem()
    {
        using var play = new Play();
        play.SkipCinematic().Do("wait 0.2");
        // The LoadSave button is not on screen while playing.
        Assert.True(play.Screen.Contains("button LoadSave") == false);
        play.Do("key escape");
        Assert.Equal(GameManager.GAME_STATE.PAUSE, GameManager.GameState);
        // Pausing sets timeScale to 0 and pauses the wind sound, so the game timer stays the same
        // across a one-second wait.
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Assert.True(Play.Shown("PauseMenu"));
        Assert.Contains(FMODUnity.RuntimeManager.Instances, i => i.path.Contains("Wind2D") && i.paused);
        float clock = GameManager.instance.timer;
        play.Do("wait 1");
        Assert.Equal(clock, GameManager.instance.timer);
        Assert.False(Play.Shown("SettingsPanel"));
        play.Do("click Settings", "click ControlsTab");
        // The settings panel hides the pause buttons until Back is clicked.
        Assert.False(Play.Shown("PauseButtons"));
        Assert.DoesNotContain("image Warn", play.Screen);
        play.Do("click AudioTab", "slide MusicVolume 0.2", "click SaveSettings");
        Assert.Equal(0.2f, AudioManager.MusicVolume);
        play.Do("click Back");
        Assert.True(Play.Shown("PauseButtons"));
        Assert.False(Play.Shown("SettingsPanel"));
        play.Do("click Resume");
        Assert.Equal(GameManager.GAME_STATE.PLAY, GameManager.GameState);
        Assert.False(Play.Shown("PauseMenu"));
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        // Resuming relocks the cursor and unpauses the wind sound, which keeps playing.
        Assert.Contains(FMODUnity.RuntimeManager.Instances, i => i.path.Contains("Wind2D") && !i.paused && i.state == FMOD.Studio.PLAYBACK_STATE.PLAYING);
        // A second escape closes the pause menu again, returning to PLAY.
        play.Do("key escape", "key escape");
        Assert.Equal(GameManager.GAME_STATE.PLAY, GameManager.GameState);
        play.Do("key escape", "click QuitGame");
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void TheLoadButtonIsOffForAContinuedHardGameAfterAnEasyOne()
    {
        using var play = new Play("Menu");
        play.Do("click Play", "click Slot1", "click PlaySave", "click Hard", "wait 0.2");
        play.SkipCinematic().Do("wait 0.2", "key escape");
        // A Hard game in slot 1 shows LoadSave disabled, while an Easy game in slot 2 leaves it
        // enabled.
        Assert.Contains("button LoadSave (disabled)", play.Screen);
        play.Do("click ToMenu", "click Play", "click Slot2", "click PlaySave", "click Easy", "wait 0.2");
        play.SkipCinematic().Do("key escape");
        Assert.DoesNotContain("button LoadSave (disabled)", play.Screen);
        // Continuing slot 1 skips the mode choice and the cinematic, and LoadSave is disabled
        // again.
        play.Do("click ToMenu", "click Play", "click Slot1", "click PlaySave", "wait 0.2", "key escape");
        Assert.Contains("button LoadSave (disabled)", play.Screen);
    }

    [Fact]
    public void TheDropdownSampleShowsTheChosenValuesOrItsErrorLine()
    {
        using var play = new Play("Menu");
        play.Do("click Options", "click FontTab", "click SampleSubmit");
        // Submitting with no choice made shows the error line instead of the values.
        Assert.Contains("Error: Please make a selection", play.Screen);
        play.Do("choose Dropdown 2", "choose DropdownPlaceholder 1", "click SampleSubmit");
        // Choosing 2 and then 1 shows them joined as "2 - 1" below the heading.
        Assert.Contains("text DropdownSample/SampleResult: \"Selected values:\\n2 - 1\"", play.Screen);
    }
}
