/*
 * Exercises the survival loop in full play sessions. It covers the opening cinematic and first
 * save, the day clock and need bars, need limits, warmth sources, death handling by difficulty,
 * cheat keys, sleeping, and saving and reloading a slot. Tests read and set game state through
 * play.Game, move the player directly, and check files in the folder returned by play.Slot. As the
 * file checks show, a default session saves into slot 5. The last test requests slot 2 and reopens
 * the same folder to load what it saved.
 */
using System.IO;
using System.Linq;
using FMODUnity;
using UnityEngine;
using Xunit;

public class SurvivalTests
{

    [Fact]
    public void ANewGameFliesThroughTheCinematicThenPlaysWithTheWindAndSavesOnce()
    {
        using var play = new Play();
        var cam = Camera.main;
        Assert.Equal(GameManager.GAME_STATE.CINEMATIC, GameManager.GameState);
        Assert.True(cam.orthographic);
        Assert.False(cam.GetComponent<CameraControllerPlayer>().enabled);
        Vector3 first = cam.transform.position;
        play.Do("wait 1.5");
        Assert.NotEqual(first, cam.transform.position);
        // During the cinematic the camera is orthographic, the player camera controller is off,
        // the camera moves, and no save file exists yet.
        Assert.False(File.Exists(Path.Combine(play.Slot(5), "saveData.json")));

        play.SkipCinematic();
        Assert.Equal(GameManager.GAME_STATE.PLAY, GameManager.GameState);
        play.Do("wait 0.1");
        Assert.False(cam.orthographic);
        Assert.True(cam.GetComponent<CameraControllerPlayer>().enabled);
        Assert.True(Play.Playing("Wind2D_Ambiance"));
        // After the skip the state is PLAY. Within 0.1 s the camera is perspective and the wind
        // plays. One save writes both the data and the screenshot, and the single Save Start line
        // shows it happened once.
        Assert.True(File.Exists(Path.Combine(play.Slot(5), "saveData.json")));
        Assert.True(File.Exists(Path.Combine(play.Slot(5), "saveScreen.png")));
        Assert.Single(play.Log, l => l == "Log: Save Start");
        Assert.Empty(play.Errors);
    }

    [Fact]
    public void TheClockAndBarsRunFromTenAndTheClockWrapsAtTheEndOfTheDay()
    {
        using var play = new Play();
        play.SkipCinematic().Do("wait 21");
        // 21 seconds after the skip the clock still reads 10. Hunger and thirst have dropped to
        // 0.98 and cold faster, to 0.96.
        Assert.Contains("text Clock/Hours: \"10\"", play.Screen);
        Assert.Contains("image HungerBar sprite HungerBar fill 0.98", play.Screen);
        Assert.Contains("image ThirstBar sprite ThirstBar fill 0.98", play.Screen);
        Assert.Contains("image ColdBar sprite ColdBar fill 0.96", play.Screen);
        Assert.Contains("image Sun", play.Screen);

        // Setting the timer 0.1 s short of cycleTimer and waiting 0.5 s crosses the end of the
        // day.
        play.Game.timer = play.Game.cycleTimer - 0.1f;
        play.Do("wait 0.5");
        Assert.Equal(0, play.Game.displayHours);
        // The hours wrap to 00 rather than 24, and the sun icon gives way to the moon.
        Assert.Contains("text Clock/Hours: \"00\"", play.Screen);
        Assert.Contains("image Moon", play.Screen);
        Assert.DoesNotContain("image Sun", play.Screen);
    }

    [Fact]
    public void NeedsStayWithinZeroAndAHundred()
    {
        using var play = new Play();
        play.Game.Heal(50);
        play.Game.Drink(50);
        // Heal and Drink add 50 to bars that are already full, and Cold(-500) subtracts far past
        // empty.
        play.Game.Cold(-500);
        // Each value is clamped, giving 100, 100 and 0.
        Assert.Equal(100f, play.Game.HungerPoints);
        Assert.Equal(100f, play.Game.ThirstPoints);
        Assert.Equal(0f, play.Game.ColdPoints);
    }

    [Fact]
    public void TheChaletAndThePlaneWarmThePlayer()
    {
        using var play = new Play();
        // The long W press carries the player into the chalet, where cold points below 100 rise
        // within a second.
        play.SkipCinematic().Do("key w 600");
        Assert.True(play.Game.inChalet);
        float cold = play.Game.ColdPoints;
        Assert.True(cold < 100);
        play.Do("wait 1");
        Assert.True(play.Game.ColdPoints > cold);
        play.Do("key s 650");
        Assert.False(play.Game.inChalet);

        // Back outside, cold is lowered by 20 so the plane's warming can be measured from below
        // full.
        play.Game.Cold(-20);
        cold = play.Game.ColdPoints;
        play.Player.position = new Vector3(-24, 102.05f, 0);
        play.Do("wait 1.5");
        Assert.True(play.Game.closeToPlane);
        // Standing at this spot sets closeToPlane, and cold points rise again.
        Assert.True(play.Game.ColdPoints > cold);
    }

    [Fact]
    public void LowNeedsQueueTheirThoughtOnceAndDyingBelowDifficultyThreeReloadsTheSave()
    {
        using var play = new Play();
        play.SkipCinematic().Do("wait 0.5");
        // Hunger just above 30 must bring the Hungry thought within 10.5 s.
        play.Game.HungerPoints = 30.5f;
        play.Do("wait 10.5");
        Assert.Contains(play.Said, Assets.Thoughts.lines.First(l => l.condition == DialogueCondition.Hungry).text);

        play.Game.HungerPoints = 0;
        play.Do("wait 10");
        // At zero hunger, health drains: after 10 s it lies between 40 and 60.
        Assert.InRange(play.Game.healthPoints, 40, 60);
        play.Do("wait 11");
        Assert.Contains("Log: Load Start", play.Log);
        Assert.Equal(100f, play.Game.HungerPoints);
        Assert.Equal(100f, play.Game.healthPoints);
        // At the default difficulty, death loads the save: a load starts, hunger and health are
        // back at 100, and MapGame stays active.
        Assert.Equal("MapGame", Engine.ActiveScene);
    }

    [Fact]
    public void DyingAtDifficultyThreeDeletesTheSlotAndGoesBackToTheMenu()
    {
        // Difficulty 3 is stored in PlayerPrefs through the before hook.
        using var play = new Play(before: () => PlayerPrefs.SetInt("Difficulty", 3));
        play.SkipCinematic().Do("wait 0.5");
        Assert.True(Directory.Exists(play.Slot(5)));
        play.Game.healthPoints = 0;
        play.Do("wait 0.1");
        // At difficulty 3, zero health deletes the whole slot folder and switches to the Menu
        // scene within 0.1 s.
        Assert.False(Directory.Exists(play.Slot(5)));
        Assert.Equal("Menu", Engine.ActiveScene);
    }

    [Fact]
    public void CheatsToggleSpeedEquipTheBowAndTeleport()
    {
        using var play = new Play();
        play.SkipCinematic();
        play.Do("key v");
        // V does nothing until P has turned on cheat mode.
        Assert.False(play.Game.superSpeed);
        play.Do("key p", "key v");
        Assert.True(play.Game.cheatMode);
        Assert.True(play.Game.superSpeed);
        // Super speed sets the controller's speed multiplier to 5.
        Assert.Equal(5f, play.Find<PlayerController>().speedMultiplier);
        play.Do("key b");
        Assert.NotNull(UseItems.instance.currentItemInHand.GetComponent<Bow>());
        Assert.True(play.Game.ultraBow);
        // Key 1 teleports to within one unit of this point.
        play.Do("key 1");
        Assert.True(Vector3.Distance(play.Player.position, new Vector3(1099.638f, 389.68f, 3113.411f)) < 1);
        play.Do("key p", "key 2");
        // After P turns cheats back off, key 2 leaves the player more than 100 from its point.
        Assert.True(Vector3.Distance(play.Player.position, new Vector3(1139.46f, 300.89f, 2395.71f)) > 100);
    }

    [Fact]
    public void SleepingFadesSavesAtTheSpawnPointAndWakesAtTen()
    {
        using var play = new Play();
        play.SkipCinematic().Do("turn 265 0", "key w 140");
        // The turn and walk bring the player to the sleep point, where the Q prompt shows.
        Assert.Contains("text SleepPoint/SleepPrompt: \"[Q] Sleep\"", play.Screen);
        play.Game.HungerPoints = 42;
        string picture = Path.Combine(play.Slot(5), "saveScreen.png");
        File.Delete(picture);
        play.Do("key q", "wait 0.5");
        // Q writes a fresh screenshot within half a second.
        Assert.True(File.Exists(picture));
        File.Delete(picture);
        play.Do("wait 0.7");
        Assert.Contains("canvas group Fade alpha 1.00", play.Screen);
        // Once deleted, the screenshot is not written again while the fade is fully black, so
        // sleeping saves once.
        Assert.False(File.Exists(picture));
        var spawn = GameObject.Find("SleepPoint").transform.Find("SpawnPoint");
        Assert.True(Vector3.Distance(play.Player.position, spawn.position) < 0.3f);
        string json = File.ReadAllText(Path.Combine(play.Slot(5), "saveData.json"));
        // The player now stands at the SpawnPoint child, and the saved JSON already holds the
        // hunger of 42 set before sleeping.
        Assert.Contains("\"hungerPoints\": 42", json);
        play.Do("wait 11.5");
        Assert.Equal(10, play.Game.displayHours);
        Assert.InRange(play.Game.displayMinutes, 0, 4);
        // After the fade the clock reads between 10:00 and 10:04, and the fade group is gone.
        Assert.DoesNotContain("canvas group Fade", play.Screen);
    }

    [Fact]
    public void WithoutASaveToLoadSleepingSavesInTheDefaultSlotAndDyingQuits()
    {
        // The built hook turns off loadSaveOnStart, so the session starts with no loaded save.
        using var play = new Play(built: () => Object.FindAnyObjectByType<SaveManager>().loadSaveOnStart = false);
        play.SkipCinematic().Do("turn 265 0", "key w 140", "key q", "wait 1.2");
        // Sleeping still writes its save into slot 5.
        Assert.True(File.Exists(Path.Combine(play.Slot(5), "saveData.json")));
        play.Do("wait 11.5");
        Assert.DoesNotContain("canvas group Fade", play.Screen);

        play.Game.healthPoints = 0;
        play.Do("wait 0.1");
        Assert.Contains("Log: Application.Quit", play.Log);
        Assert.DoesNotContain("Log: Load Start", play.Log);
        // Without a loaded save, death quits the application instead of loading, and health stays
        // at 0.
        Assert.Equal(0f, play.Game.healthPoints);
    }

    [Fact]
    public void ASavedGameLoadsInItsSlotWithItsTentAndItemsAndTheTentIsASleepPlace()
    {
        string folder;
        using (var first = new Play(before: () => PlayerPrefs.SetInt("SlotNumber", 2)))
        {
            folder = first.Folder;
            first.SkipCinematic().Do("wait 0.5");
            // Slot 2 was requested, yet SlotNumber reads 0 once play has begun.
            Assert.Equal(0, PlayerPrefs.GetInt("SlotNumber"));
            Object.Instantiate(Assets.TentPrefab, new Vector3(10, 101.5f, -10), Quaternion.identity);
            Object.Instantiate(Assets.Item("stick").WorldPrefab, new Vector3(3, 101.2f, 3), Quaternion.identity);
            first.Game.ThirstPoints = 55;
            first.Do("wait 0.1");
            // A tent, a stick and thirst 55 are set up, then a manual Save writes them into slot
            // 2.
            Object.FindAnyObjectByType<SaveManager>().Save();
            Assert.True(File.Exists(Path.Combine(first.Slot(2), "saveData.json")));

            // A second session on the same folder, again requesting slot 2, loads that save.
            using var again = new Play(folder: folder, before: () => PlayerPrefs.SetInt("SlotNumber", 2));
            again.SkipCinematic().Do("wait 0.2");
            Assert.Equal(55f, again.Game.ThirstPoints, 0);
            var tent = Object.FindFirstObjectByType<Tent>();
            Assert.True(Vector3.Distance(tent.transform.position, new Vector3(10, 101.5f, -10)) < 0.01f);
            // Thirst, the tent's position and the stick all come back from the save.
            Assert.Contains(Object.FindObjectsByType<ItemInWorld>(FindObjectsSortMode.None), i => i.getData().name == "stick");

            again.Player.position = new Vector3(10, 102.05f, -10);
            again.Do("wait 0.2", "key q", "wait 1.2");
            // Sleeping next to the loaded tent moves the player to the tent's SpawnPoint, so a
            // tent works as a sleep place.
            Assert.True(Vector3.Distance(again.Player.position, tent.transform.Find("SpawnPoint").position) < 0.3f);
        }
    }
}
