/*
 * Checks the world in play sessions: movement and stamina, mouse look and cursor release,
 * interaction prompts, the wrist watch, the sky and lighting volumes, fog and blizzard, dig
 * emitters, sliced rock chunks, seeded nature placement, need-driven post effects and small scene
 * behaviours. Fields are read and written by name through Get and Set on components. Positions are
 * set directly on the player, followed by a short wait so per-frame updates can react. Expected
 * values are read back from scene objects found by name, so renaming any of those objects breaks
 * the lookups.
 */
using System.IO;
using System.Linq;
using FMODUnity;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.VFX;
using Xunit;

/// <summary>Movement, look, interaction, the watch, the sky, weather, snow, chunks, nature and post effects.</summary>
public class WorldTests
{

    [Fact]
    public void WalkingRunningAndJumpingFollowStaminaSlopesAndOpenMenus()
    {
        using var play = new Play();
        play.SkipCinematic().AfterIntro();
        var body = play.Player.GetComponent<Rigidbody>();
        float z = play.Player.position.z;
        play.Do("key w 50");
        Assert.InRange(play.Player.position.z - z, 2.8f, 3.2f);
        Assert.Contains(play.Log, l => l.Contains("FMOD start event:/SFX/Player/WalkSnow"));
        // A W press of 50 moves about 3 units forward and starts the snow footstep sound, which
        // has stopped again once the press ends.
        Assert.False(Play.Playing("WalkSnow"));

        // With stamina at 1, half the press length of sprinting covers 2.5 to 2.9 units, faster
        // than walking. It leaves the player exhausted and starts the out-of-breath sound.
        play.Find<PlayerController>().Set("staminaPoints", 1f);
        z = play.Player.position.z;
        play.Do("key leftShift+w 25");
        Assert.InRange(play.Player.position.z - z, 2.5f, 2.9f);
        Assert.True((bool)play.Find<PlayerController>().Get("isExhausted"));
        Assert.Contains(play.Log, l => l.Contains("FMOD start event:/SFX/Player/OutOfBreathEvent"));
        z = play.Player.position.z;
        play.Do("key leftShift+w 50");
        // While exhausted, shift and W covers only the walking distance of about 3, so sprint is
        // unavailable.
        Assert.InRange(play.Player.position.z - z, 2.8f, 3.2f);
        play.Do("wait 5.5");
        Assert.False((bool)play.Find<PlayerController>().Get("isExhausted"));
        // After 5.5 s the player has recovered, and the OutOfBreath thought has been said.
        Assert.Contains(play.Said, Assets.Thoughts.lines.First(l => l.condition == DialogueCondition.OutOfBreath).text);

        play.Do("key space", "wait 0.2");
        Assert.True(body.position.y > 102.5f);
        float top = 0;
        // Space is pressed every 0.05 s while airborne and the peak is tracked. Staying below 104
        // shows that no second jump happens in mid-air.
        for (int i = 0; i < 8; i++) { play.Do("key space", "wait 0.05"); top = Mathf.Max(top, body.position.y); }
        Assert.True(top < 104, $"jumped again in the air to {top}");
        play.Do("wait 1.5");
        // After 1.5 s the body has landed back near its starting height.
        Assert.InRange(body.position.y, 101.9f, 102.1f);

        play.Do("key j");
        z = play.Player.position.z;
        play.Do("key w 30", "key j");
        // With the journal open, W does not move the player.
        Assert.Equal(z, play.Player.position.z, 2);

        play.Player.position = new Vector3(-12, 102.2f, -20);
        play.Do("wait 0.5");
        float y = play.Player.position.y;
        play.Do("key w 100");
        // From this spot, W walks uphill and gains more than 0.4 in height, so slopes are climbed.
        Assert.True(play.Player.position.y > y + 0.4f, $"{y} -> {play.Player.position.y}");
    }

    [Fact]
    public void TheMouseTurnsTheBodyTiltsTheViewWithinLimitsAndStopsWhileTheCursorIsFree()
    {
        using var play = new Play();
        play.SkipCinematic();
        var controller = play.Find<PlayerController>();
        play.Do("turn 100 0");
        // A turn of 100 gives 17 degrees of yaw.
        Assert.Equal(17f, play.Player.eulerAngles.y, 1);
        play.Do("turn 0 -1000");
        Assert.Equal(70f, controller.rotationY);
        play.Do("turn 0 2000");
        // Pitch is clamped to ±70 whichever way it overshoots: -1000 gives +70 and a further 2000
        // gives -70.
        Assert.Equal(-70f, controller.rotationY);
        play.Do("wait 0.05");
        var cam = Camera.main.transform;
        // Camera pitch matches rotationY: 290 is -70 in Unity's 0 to 360 Euler form.
        Assert.Equal(290f, cam.eulerAngles.x, 1);
        var head = play.Player.Find("head");
        // The camera sits 0.15 above and 0.2 ahead of the head, rotated with the body.
        Assert.True(Vector3.Distance(cam.position, head.position + play.Player.rotation * new Vector3(0, 0.15f, 0.2f)) < 0.01f);

        play.Game.TogglePlayerMouse(true);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        play.Do("turn 100 0");
        // While the cursor is freed, mouse turns are ignored and yaw stays at 17.
        Assert.Equal(17f, play.Player.eulerAngles.y, 1);
        play.Game.TogglePlayerMouse(false);
        play.Do("turn 100 0");
        // After relocking, turning resumes: 17 + 17 = 34.
        Assert.Equal(34f, play.Player.eulerAngles.y, 1);
    }

    [Fact]
    public void LookingAtTheLanternShowsItsPromptsAndItsActionsRunOnlyFromItsZone()
    {
        using var play = new Play();
        play.SkipCinematic();
        var lantern = GameObject.Find("Lantern");
        var glow = lantern.GetComponentInChildren<Light>(true);
        play.LookAt(lantern.transform.position);
        // The Lantern/ path prefix is stripped so the prompts match by their own names.
        Assert.Contains("text PromptE: \"[E] Light the lantern\"", play.Screen.Replace("Lantern/", ""));
        Assert.Contains("text PromptA: \"[Q] Look closer\"", play.Screen.Replace("Lantern/", ""));
        var prompt = lantern.transform.Find("PromptE");
        Vector3 toCam = Camera.main.transform.position - prompt.position;
        // Horizontally, the prompt's forward points from the camera toward the prompt, within one
        // degree.
        Assert.InRange(Vector3.Angle(prompt.forward, new Vector3(-toCam.x, 0, -toCam.z)), 0, 1);

        play.Do("key e");
        // From the spawn position E does nothing: the lantern's actions need the player in its
        // zone.
        Assert.False(glow.enabled);

        play.Player.position = new Vector3(4.5f, 102.05f, 0.5f);
        play.Do("wait 0.1");
        play.LookAt(lantern.transform.position).Do("key e");
        Assert.True(glow.enabled);
        // Inside the zone E lights the lantern and the prompt changes to putting it out. A second
        // E turns it off.
        Assert.Contains("\"[E] Put it out\"", play.Screen);
        play.Do("key e");
        Assert.False(glow.enabled);
        play.Do("key q");
        // Q switches its prompt to stepping back.
        Assert.Contains("\"[Q] Step back\"", play.Screen);

        play.Do("turn 0 -600", "wait 0.1");
        // Looking steeply away hides the prompt.
        Assert.DoesNotContain("PromptE", play.Screen);
    }

    [Fact]
    public void TheWatchShowsCyclesItsPanelsAndTheCompassFollowsThePlayer()
    {
        using var play = new Play();
        play.SkipCinematic();
        Assert.False(Play.Shown("WristWatch"));
        play.Do("key t");
        Assert.True(Play.Shown("WristWatch"));
        // T shows the watch on the time panel.
        Assert.True(Play.Shown("TimePanel"));
        play.Do("key rightArrow");
        Assert.True(Play.Shown("CompassPanel"));
        Assert.False(Play.Shown("TimePanel"));
        play.Do("click WatchNext");
        Assert.True(Play.Shown("MapPanel"));
        play.Do("key rightArrow");
        // Next, by arrow key or button, goes Time, Compass, Map, then wraps back to Time.
        Assert.True(Play.Shown("TimePanel"));
        play.Do("key leftArrow", "click WatchBack");
        // Back, by arrow key or button, steps Time, Map, Compass.
        Assert.True(Play.Shown("CompassPanel"));
        play.Do("turn 200 0");
        // The needle's local z follows the player's yaw to within a tenth of a degree.
        Assert.Equal(play.Player.eulerAngles.y, GameObject.Find("Needle").transform.localEulerAngles.z, 1);
        play.Find<PlayerController>().enabled = false;
        play.Game.healthPoints = 0;
        play.Do("wait 0.05");
        // Within 0.05 s of health reaching 0 the watch is hidden.
        Assert.False(Play.Shown("WristWatch"));
    }

    [Fact]
    public void TheSkyTurnsWithTheClockAndLightsTheDayAndTheNight()
    {
        using var play = new Play();
        play.SkipCinematic().Do("wait 0.1");
        var sky = GameObject.Find("SkyPivot").transform;
        var sun = sky.Find("Sun").GetComponent<Light>();
        var moon = sky.Find("Moon").GetComponent<Light>();
        var day = GameObject.Find("DayVolume").GetComponent<Volume>();
        var night = GameObject.Find("NightVolume").GetComponent<Volume>();
        Assert.True(sun.intensity > 1);
        Assert.Equal(1f, day.weight, 2);
        Assert.Equal(LightShadows.Soft, sun.shadows);
        // In the morning the sun is bright and casts soft shadows, the day volume is at full
        // weight, and the moon casts none.
        Assert.Equal(LightShadows.None, moon.shadows);
        Quaternion morning = sky.rotation;

        play.Game.SetTimeToHour(12);
        play.Do("wait 0.1");
        // At 12 the pivot is 90 degrees from identity and no longer at its morning rotation.
        Assert.Equal(90f, Quaternion.Angle(Quaternion.identity, sky.rotation), 0);
        Assert.NotEqual(morning, sky.rotation);

        play.Game.SetTimeToHour(23);
        play.Do("wait 0.1");
        Assert.Equal(0f, sun.intensity, 2);
        Assert.True(moon.intensity > 0.3f);
        Assert.Equal(1f, night.weight, 2);
        Assert.Equal(0f, day.weight, 2);
        // At 23 the sun is out and the moon is lit. The night volume has full weight and the day
        // volume none, and soft shadows have moved to the moon.
        Assert.Equal(LightShadows.Soft, moon.shadows);
        Assert.Contains("light Moon intensity", play.Screen);
    }

    [Fact]
    public void TheFogIsRolledEveryQuarterDayAndEasesTowardItsTarget()
    {
        using var play = new Play();
        play.SkipCinematic();
        var weather = play.Find<weatherCycle>();
        weather.targetFog = 15;
        play.Do("wait 5");
        // With the target at 15, five seconds leave the fog's mean free path between 15 and 59,
        // easing toward the target rather than jumping to it.
        Assert.InRange(GameObject.Find("GlobalVolume").GetComponent<Volume>().sharedProfile.components.OfType<UnityEngine.Rendering.HighDefinition.Fog>().First().meanFreePath.value, 15, 59);
        // Setting updateTimer 0.1 s short of a quarter of the day cycle triggers the next roll
        // within the following 0.3 s.
        weather.updateTimer = play.Game.cycleTimer / 4 - 0.1f;
        play.Do("wait 0.3");
        Assert.Contains("Log: rolling weather", play.Log);
        // The rolled target is one of the four allowed values.
        Assert.Contains(weather.targetFog, new[] { 15f, 30f, 60f, 160f });
    }

    [Fact]
    public void TheBlizzardFollowsAndTurnsWithThePlayerAndTheSnowCameraPublishesItsPlace()
    {
        using var play = new Play();
        play.SkipCinematic().Do("turn 300 0", "wait 0.1");
        var blizzard = GameObject.Find("Blizzard");
        var vfx = blizzard.GetComponent<VisualEffect>();
        Assert.Equal(play.Player.position + new Vector3(0, 10, 0), blizzard.transform.position);
        // The blizzard sits 10 above the player and shares its yaw.
        Assert.Equal(play.Player.eulerAngles.y, blizzard.transform.eulerAngles.y, 1);
        Assert.Equal(250f, vfx.GetFloat("Quantity"));
        Assert.Equal(-2.5f, vfx.GetFloat("Gravity"), 3);
        // Default intensity gives 250 particles, gravity -2.5 and a minimum speed of -70 on both
        // axes.
        Assert.Equal(new Vector2(-70, -70), vfx.GetVector2("MinRandomSpeed"));
        var roof = GameObject.Find("RoofLeft").GetComponent<BoxCollider>();
        // The ChaletToit1 matrix maps its origin onto the world centre of the RoofLeft collider.
        Assert.Equal(roof.transform.TransformPoint(roof.center), vfx.GetMatrix4x4("ChaletToit1").MultiplyPoint3x4(Vector3.zero));
        Assert.True(vfx.GetFloat("Light") > 0.2f);

        blizzard.GetComponent<Snow>().Set("blizzardIntensity", 60f);
        play.Do("wait 0.05");
        Assert.Equal(-3.5f, vfx.GetFloat("Gravity"));
        // Intensity 60 gives gravity -3.5 and a minimum speed of 220 along the positive diagonal.
        Assert.Equal(new Vector2(1, 1).normalized * 220, vfx.GetVector2("MinRandomSpeed"));

        Assert.Equal(50f, Shader.GetGlobalFloat("_CameraSize"));
        Assert.Equal(play.Player.position.x, Shader.GetGlobalFloat("_CameraPositionX"), 2);
        // The snow camera sits 100 above the player and publishes its size of 50 and its x
        // position as global shader values.
        Assert.Equal(play.Player.position + Vector3.up * 100, GameObject.Find("SnowCamera").transform.position);
    }

    [Fact]
    public void DigEmittersFollowTheChunkAreaAndItsRoundedCorners()
    {
        using var play = new Play();
        play.SkipCinematic();
        var emitters = GameObject.Find("Chunk_1_2").GetComponentsInChildren<Transform>(true).Where(t => t.name == "DigPaticlesEmitterPrefab").ToList();
        Assert.Equal(2, emitters.Count);
        // Both dig emitters under Chunk_1_2 start inactive and do not appear in the effect
        // listing.
        Assert.All(emitters, e => Assert.False(e.gameObject.activeSelf));
        Assert.Contains("effect Blizzard at", play.Screen);
        Assert.Contains("effect Breath at", play.Screen);
        Assert.DoesNotContain("effect DigPaticlesEmitterPrefab", play.Screen);
        // Moves the player and waits one short step so the emitter check runs.
        void At(float x, float z) { play.Player.position = new Vector3(x, 102.05f, z); play.Do("wait 0.05"); }
        play.Do("key p", "key 4", "wait 0.05");
        // After P and cheat key 4, both emitters appear in the effect listing.
        Assert.Equal(2, play.Screen.Split('\n').Count(l => l.StartsWith("effect DigPaticlesEmitterPrefab at")));
        At(600, 1750);
        // At 600, 1750 the emitters switch on, and back at the origin they switch off.
        Assert.All(emitters, e => Assert.True(e.gameObject.activeSelf));
        At(0, 0);
        Assert.All(emitters, e => Assert.False(e.gameObject.activeSelf));
        At(990, 1750);
        Assert.True(emitters[0].gameObject.activeSelf);
        At(1010, 1750);
        // Emitter 0 is on at x 990 and off at 1010, on one side and the other of its area's x
        // edge.
        Assert.False(emitters[0].gameObject.activeSelf);
        At(800 + 130, 2100 + 130);
        Assert.True(emitters[0].gameObject.activeSelf);
        At(800 + 150, 2100 + 150);
        // Along the diagonal past 800, 2100, an offset of 130 is inside and 150 is outside, which
        // probes the rounded corner.
        Assert.False(emitters[0].gameObject.activeSelf);
    }

    [Fact]
    public void SlicedChunksShowByTheirOwnDistanceAndNatureIsTheSameForTheSameSeed()
    {
        using var play = new Play();
        play.SkipCinematic();
        var chunks = GameObject.Find("Rocks").GetComponent<MeshSlicer>();
        var list = ((System.Collections.Generic.List<GameObject>)chunks.Get("generatedChunks"));
        Assert.True(list.Count > 4);
        // Rocks holds more than four chunks, each at a distinct position.
        Assert.Equal(list.Count, list.Select(c => c.transform.position).Distinct().Count());
        play.Player.position = new Vector3(600, 102.05f, 600);
        play.Do("wait 0.05");
        Assert.Contains(list, c => c.activeSelf);
        Assert.Contains(list, c => !c.activeSelf);
        // From 600, 600 a chunk is active exactly when its XZ position is within 500, and some
        // chunks fall on each side.
        Assert.All(list, c => Assert.Equal(Vector2.Distance(new Vector2(c.transform.position.x, c.transform.position.z), new Vector2(600, 600)) <= 500, c.activeSelf));

        int count = list.Count;
        chunks.SliceAndSave();
        // Slicing again keeps the chunk count unchanged.
        Assert.Equal(count, list.Count);
        var bed = GameObject.Find("RockBed").transform;
        bed.rotation = Quaternion.Euler(0, 30, 0);
        bed.localScale = new Vector3(1.5f, 1, 1);
        // The bed is rotated 30 degrees and stretched 1.5 on x before slicing again.
        chunks.SliceAndSave();
        var source = bed.GetComponent<MeshFilter>().sharedMesh.vertices.Select(v => bed.TransformPoint(v)).ToList();
        var sliced = list.SelectMany(c => c.GetComponent<MeshFilter>().sharedMesh.vertices.Select(v => c.transform.TransformPoint(v))).ToList();
        Assert.Equal(source.Min(p => p.x), sliced.Min(p => p.x), 1);
        // The sliced vertices still reach the bed's world minimum x and maximum z to one decimal,
        // so slicing follows the bed's transform.
        Assert.Equal(source.Max(p => p.z), sliced.Max(p => p.z), 1);

        var nature = play.Find<NatureSpawner>();
        var first = nature.GetComponentsInChildren<Transform>().Where(t => t != nature.transform).Select(t => t.position).ToList();
        Assert.True(first.Count > 10);
        // All spawned objects lie between x 210 and 310.
        Assert.All(first, p => Assert.True(p.x >= 210 && p.x <= 310));
        nature.Generate();
        play.Do("wait 0.05");
        var again = nature.GetComponentsInChildren<Transform>().Where(t => t != nature.transform).Select(t => t.position).ToList();
        // Generating again with the same seed reproduces the same positions, while seed 7 changes
        // them.
        Assert.Equal(first, again);
        nature.seed = 7;
        nature.Generate();
        play.Do("wait 0.05");
        Assert.NotEqual(first, nature.GetComponentsInChildren<Transform>().Where(t => t != nature.transform).Select(t => t.position).ToList());
    }

    [Fact]
    public void NeedsBelowThirtyBlurFrostAndSoundAndTheCustomEffectsRenderWhileActive()
    {
        using var play = new Play();
        Assert.False(Play.Shown("Breath"));
        play.SkipCinematic().Do("wait 0.1");
        Assert.True(Play.Shown("Breath"));
        Assert.DoesNotContain("post effect Blur", play.Screen);
        Assert.DoesNotContain("post effect Frost", play.Screen);
        Assert.Contains("post effect Vignette: toggle True", play.Screen);
        Assert.Contains("post effect SimpleFX_Template: intensity 0.2", play.Screen);
        // After the skip the breath effect shows. Blur and frost are off, the vignette is toggled
        // on, SimpleFX runs at 0.2, and Vignette2 is absent.
        Assert.DoesNotContain("post effect Vignette2", play.Screen);

        play.Game.ThirstPoints = 15; play.Game.ColdPoints = 15; play.Game.HungerPoints = 15;
        play.Do("wait 3.5");
        Assert.Contains("post effect Blur: intensity 5", play.Screen);
        // With all three needs at 15, blur reaches 5 and frost 0.5 within 3.5 s, and the hungry
        // sound plays.
        Assert.Contains("post effect Frost: intensity 0.5", play.Screen);
        Assert.True(Play.Playing("Hungry"));
        play.Game.HungerPoints = 60;
        play.Do("wait 0.1");
        // Raising hunger to 60 stops the hungry sound within 0.1 s.
        Assert.False(Play.Playing("Hungry"));
        play.Do("key tab");
        var mat = (Material)play.Find<PostFX>().Get("vignettage");
        Assert.Equal(0.1f, mat.GetFloat("_Intensity"));
        // After Tab the vignette material holds intensity 0.1 and opaque black.
        Assert.Equal(new Color(0, 0, 0, 1), mat.GetColor("_Color"));
    }

    [Fact]
    public void WithoutABreathObjectOrADayVolumeTheEffectsAndTheSkyRunWithoutErrors()
    {
        using var play = new Play(built: () =>
        {
            // The breath object and the day volume are cleared before play; the session must still
            // run a second with no errors and keep lighting the sun.
            Object.FindAnyObjectByType<PlayerEffectManager>().Set("breathObject", null);
            Object.FindAnyObjectByType<SkyCycle>().dayVolume = null;
        });
        play.SkipCinematic().Do("wait 1");
        Assert.Empty(play.Errors);
        Assert.Contains("light Sun intensity", play.Screen);
    }

    [Fact]
    public void SmallBehavioursExportTheSplatMapBlinkSpinSinkAndSwitchOnEnable()
    {
        using var play = new Play();
        string png = Path.Combine(Application.dataPath, "splatmap_RGB.png");
        Assert.True(File.Exists(png));
        var tex = new Texture2D(2, 2);
        Assert.True(tex.LoadImage(File.ReadAllBytes(png)));
        Assert.Equal(16, tex.width);
        Assert.Equal(1f, tex.GetPixel(0, 0).r, 2);
        // The exported splat map is 16 pixels wide, with full red in its first pixel and full
        // alpha in its last pixel on that row.
        Assert.Equal(1f, tex.GetPixel(15, 0).a, 2);

        play.SkipCinematic();
        var beacon = GameObject.Find("Beacon").transform.GetChild(0).gameObject;
        bool seenOn = false, seenOff = false;
        // Sampled thirty times over 1.2 s, the beacon child is seen both on and off.
        for (int i = 0; i < 30; i++) { play.Do("wait 0.04"); seenOn |= beacon.activeSelf; seenOff |= !beacon.activeSelf; }
        Assert.True(seenOn && seenOff);
        var mill = GameObject.Find("Windmill").transform;
        float yaw = mill.eulerAngles.y;
        play.Do("wait 1");
        // The windmill turns 10 degrees in one second.
        Assert.Equal(10f, Mathf.DeltaAngle(yaw, mill.eulerAngles.y), 0);
        var stake = GameObject.Find("Stake").transform;
        // The stake sits 3 below its parent.
        Assert.Equal(stake.parent.position + Vector3.down * 3, stake.position);

        var signal = GameObject.Find("Signal");
        Assert.False(signal.transform.Find("Flag").gameObject.activeSelf);
        Assert.True(signal.transform.Find("Smoke").gameObject.activeSelf);
        // While the signal is active the flag is hidden, the smoke shows and the beacon light is
        // at 3.
        Assert.Equal(3f, beacon.GetComponent<Light>().intensity);
        signal.SetActive(false);
        Assert.True(signal.transform.Find("Flag").gameObject.activeSelf);
        Assert.False(signal.transform.Find("Smoke").gameObject.activeSelf);
        // Deactivating the signal shows the flag, hides the smoke and drops the light to 1.
        Assert.Equal(1f, beacon.GetComponent<Light>().intensity);
    }
}
