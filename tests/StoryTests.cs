/*
 * Drives the running game through scripted play sessions to check the thought queue, story beats,
 * voice-line playback, the story journal and book, and the audio service. Each test opens a Play
 * session and usually skips the cinematic. It then alternates timed waits or inputs with
 * assertions on what is said, logged, shown or playing. The static helpers fetch the expected
 * texts from the shared Thoughts asset, so checks compare against data rather than literal
 * strings. The wait lengths place each check either inside a line's display or cooldown window or
 * just past it.
 */
using System.Linq;
using FMODUnity;
using UnityEngine;
using Xunit;

/// <summary>Thoughts, story beats, voice lines, the story book and the game's audio.</summary>
public class StoryTests
{
    /// <summary>
    /// First picks the first thoughts entry with this condition and throws if there is none, which
    /// fails the test at the lookup rather than at the assertion.
    /// </summary>
    static string[] Lines(DialogueCondition c) => Assets.Thoughts.lines.First(l => l.condition == c).text;
    /// <summary>
    /// Same lookup for story lines keyed by their story event.
    /// </summary>
    static string[] Story(StoryEvent e) => Assets.Thoughts.storyLines.First(l => l.storyEvent == e).text;
    /// <summary>
    /// Looked up again on every access, so it always returns the queue of the currently loaded
    /// scene.
    /// </summary>
    static DialogueQueue Queue => Object.FindFirstObjectByType<DialogueQueue>();

    [Fact]
    public void ThoughtsShowOneAtATimeByPriorityFadeAndWaitForTheirCooldown()
    {
        using var play = new Play();
        play.SkipCinematic().AfterIntro();
        // Priorities 0, 1 and 3. FoundItem reaches an idle queue and shows at once. The later
        // checks expect Cold (3) before Thirsty (1), so among waiting lines the higher number goes
        // first.
        Queue.EnqueueDialogue(Assets.Thoughts, DialogueCondition.FoundItem, 0);
        Queue.EnqueueDialogue(Assets.Thoughts, DialogueCondition.Thirsty, 1);
        Queue.EnqueueDialogue(Assets.Thoughts, DialogueCondition.Cold, 3);
        // Here play.Said is the item and the condition's text array is the collection, so any one
        // of the condition's variant lines passes.
        Assert.Contains(play.Said, Lines(DialogueCondition.FoundItem));
        play.Do("wait 0.1");
        var text = DynamicDialogueManager.Instance.dialogueText;
        // A tenth of a second in, the alpha must be partway up, so a line fades in rather than
        // appearing at once.
        Assert.InRange(text.ShownAlpha, 0.01f, 0.9f);
        play.Do("wait 1");
        Assert.Equal(1f, text.ShownAlpha, 2);
        play.Do("wait 4");
        // About five seconds after FoundItem, Cold has replaced it; Thirsty follows roughly
        // another five seconds later.
        Assert.Contains(play.Said, Lines(DialogueCondition.Cold));
        play.Do("wait 4.7");
        Assert.Contains(play.Said, Lines(DialogueCondition.Thirsty));
        play.Do("wait 5");
        // Once the queue has run dry, the dialogue UI hides.
        Assert.False(Play.Shown("DialogueUI"));

        // Cold was shown only seconds ago, so its cooldown refuses this request and the UI stays
        // hidden. After 50 more seconds the same request is accepted.
        Queue.EnqueueDialogue(Assets.Thoughts, DialogueCondition.Cold, 3);
        play.Do("wait 0.1");
        Assert.False(Play.Shown("DialogueUI"));
        play.Do("wait 50");
        Queue.EnqueueDialogue(Assets.Thoughts, DialogueCondition.Cold, 3);
        play.Do("wait 0.1");
        Assert.True(Play.Shown("DialogueUI"));
    }

    [Fact]
    public void AThoughtQueuedBehindAStoryLineStillGoesByItsPriority()
    {
        using var play = new Play();
        // Opens the backpack and lets six seconds pass before the radio scenario.
        play.SkipCinematic().AfterIntro().Interact("bagpack").Do("wait 6");
        play.Player.position = new Vector3(0, 102.05f, 8);
        // Standing here and pressing craft in the Tab screen starts the FoundRadio story line.
        play.Do("wait 0.5", "key tab", "click CraftButton");
        Assert.Contains(play.Said, Story(StoryEvent.FoundRadio));
        // Thirst just above 30 drops past that mark during the next wait. FoundRadio must still be
        // on screen, so the Thirsty thought waits behind the story line.
        Object.FindFirstObjectByType<PlayerStatusDialogue>().thirst = 30.05f;
        play.Do("wait 0.5");
        Assert.Contains(play.Said, Story(StoryEvent.FoundRadio));
        play.Do("wait 5");
        Assert.Contains(play.Said, Lines(DialogueCondition.Thirsty));
        play.Do("wait 5");
        // Thirsty comes before FailedCraft even though FailedCraft was raised earlier by the craft
        // attempt, so the thought queued behind the story line is still ordered by its priority.
        Assert.Contains(play.Said, Lines(DialogueCondition.FailedCraft));
    }

    [Fact]
    public void AHappyLineWavesItsCharactersUpAndDown()
    {
        using var play = new Play();
        play.SkipCinematic().AfterIntro();
        var text = DynamicDialogueManager.Instance.dialogueText;
        Queue.EnqueueDialogue(Assets.Thoughts, DialogueCondition.SuccessfulCraft, 0);
        play.Do("wait 1");
        var mesh = text.textInfo.meshInfo[0];
        Assert.NotEqual(mesh.vertices[0], mesh.mesh.vertices[0]);
        // meshInfo vertices hold the laid-out glyph positions and mesh.vertices what is rendered.
        // They must differ but keep the same x, so the happy effect moves characters only
        // vertically.
        Assert.Equal(mesh.vertices[0].x, mesh.mesh.vertices[0].x, 3);

        // With every Neutral effect removed, the next line must still be shown whole and its first
        // vertex must keep full alpha 255.
        text.GetComponent<EmotionTextAnimator>().effects.RemoveAll(e => e.emotion == DialogueEmotion.Neutral);
        // Ten seconds lets the happy line run out before the next one is queued.
        play.Do("wait 10");
        Queue.EnqueueDialogue(Assets.Thoughts, DialogueCondition.FailedCraft, 0);
        play.Do("wait 1");
        // Assert.Equal here expects play.Said to be exactly the first FailedCraft text.
        Assert.Equal(Lines(DialogueCondition.FailedCraft)[0], play.Said);
        Assert.Equal(255, text.textInfo.meshInfo[0].colors32[0].a);
    }

    [Fact]
    public void StoryBeatsPlayInOrderQueueTheirVoicesFillTheJournalAndTheBook()
    {
        using var play = new Play();
        play.SkipCinematic().Do("wait 0.5");
        Assert.Contains(play.Said, Story(StoryEvent.PlaneCrash));
        // The PlaneCrash beat starts the shared voice-line event with the VLMeLeg label at full
        // volume.
        Assert.Contains("Log: FMOD start event:/SFX/Voicelines/@VoicelinesMultEvent (volume 1) [VLMeLeg]", play.Log);
        play.Do("wait 3");
        // The second voice, VLWhereTeamMates, has not started at 3.5 s but has by 5.5 s, so it
        // waits in the queue behind the first one.
        Assert.DoesNotContain(play.Log, l => l.Contains("[VLWhereTeamMates]"));
        play.Do("wait 2");
        Assert.Contains(play.Log, l => l.Contains("[VLWhereTeamMates]"));
        play.Do("wait 3.5");
        // By about nine seconds in, the journal records PlaneCrash as discovered.
        Assert.True(Assets.StoryJournal.IsDiscovered(StoryEvent.PlaneCrash));

        play.Player.position = new Vector3(0, 102.05f, 18);
        play.Do("wait 0.5");
        // The BloodOnFloor trigger at this spot is refused at this stage: the log reports it
        // blocked and the journal leaves it undiscovered.
        Assert.Contains(play.Log, l => l.Contains("Story event BloodOnFloor bloqué"));
        Assert.False(Assets.StoryJournal.IsDiscovered(StoryEvent.BloodOnFloor));

        play.Player.position = new Vector3(0, 102.05f, 8);
        play.Do("wait 0.5");
        Assert.Contains(play.Said, Story(StoryEvent.FoundRadio));
        play.Player.position = new Vector3(0, 102.05f, 13);
        play.Do("wait 0.5");
        // Moving on to a second spot half a second later still leaves FoundRadio on screen.
        Assert.Contains(play.Said, Story(StoryEvent.FoundRadio));
        play.Do("wait 6");
        Assert.True(Assets.StoryJournal.IsDiscovered(StoryEvent.FoundRadio));
        // Discovering FoundRadio does not by itself discover Mission.
        Assert.False(Assets.StoryJournal.IsDiscovered(StoryEvent.Mission));

        play.Do("key j", "click StoryTab");
        // The story tab opens on the latest discovered page.
        Assert.Contains("text StoryPage_FoundRadio/Title: \"FoundRadio\"", play.Screen);
        play.Do("click StoryPrevious");
        Assert.Contains("text StoryPage_PlaneCrash/Title: \"PlaneCrash\"", play.Screen);
        play.Do("click StoryPrevious");
        // Previous on the first page (PlaneCrash) stays there instead of wrapping, and Next
        // returns to FoundRadio.
        Assert.Contains("text StoryPage_PlaneCrash/Title", play.Screen);
        play.Do("click StoryNext");
        Assert.Contains("text StoryPage_FoundRadio/Title", play.Screen);
    }

    [Fact]
    public void VoiceLinesAreDroppedWhenLeavingAGameAndPlayInTheNextOne()
    {
        using var play = new Play("Menu");
        // Starts a new game from the menu in slot 1.
        play.Do("click Play", "click Slot1", "click PlaySave", "click Normal", "wait 0.2");
        play.SkipCinematic().Do("wait 1", "key escape", "click ToMenu", "wait 1");
        // After going back to the menu, no Voicelines event is still playing.
        Assert.False(Play.Playing("Voicelines"));
        play.Do("click Play", "click Slot3", "click PlaySave", "click Normal", "wait 0.2");
        play.SkipCinematic().Do("wait 0.5");
        // There are exactly two VLMeLeg starts, one from each game. The second game starts with a
        // fresh queue and still plays its opening line.
        Assert.Equal(2, play.Log.Count(l => l.Contains("[VLMeLeg]")));
    }

    [Fact]
    public void VoiceLinesWaitWhileOneIsPlayingAndWhileTheGameIsPaused()
    {
        using var play = new Play();
        play.SkipCinematic().AfterIntro().Do("wait 4");
        var voices = AudioManager.Instance.voicelinesManager;
        voices.AddToQueue("VLBewareAnimals");
        voices.AddToQueue("VLBewareAnimals");
        // Two identical VLBewareAnimals requests and one VLLodgeDiscovery are queued.
        voices.AddToQueue("VLLodgeDiscovery");
        play.Do("wait 0.1");
        Assert.Equal("VLBewareAnimals", RuntimeManager.StudioSystem.LabelOf("VoicelinePara"));
        play.Do("wait 3");
        // The label is still VLBewareAnimals after 3.1 s and becomes VLLodgeDiscovery at 4.3 s.
        // The final check finds only one VLBewareAnimals start, so the duplicate never plays a
        // second time.
        Assert.Equal("VLBewareAnimals", RuntimeManager.StudioSystem.LabelOf("VoicelinePara"));
        play.Do("wait 1.2");
        Assert.Equal("VLLodgeDiscovery", RuntimeManager.StudioSystem.LabelOf("VoicelinePara"));
        play.Do("wait 4.5", "key escape");
        // VLBrosDead is queued while the pause menu is open.
        voices.AddToQueue("VLBrosDead");
        play.Do("wait 1");
        // While paused, the queued line does not replace the current label. Resuming plays it
        // within 0.1 s.
        Assert.Equal("VLLodgeDiscovery", RuntimeManager.StudioSystem.LabelOf("VoicelinePara"));
        play.Do("key escape", "wait 0.1");
        Assert.Equal("VLBrosDead", RuntimeManager.StudioSystem.LabelOf("VoicelinePara"));
        Assert.Single(play.Log, l => l.Contains("[VLBewareAnimals]"));
    }

    [Fact]
    public void TheAudioServiceKeepsOneInstancePerEventSetsCategoryVolumesAndReleasesOnSceneChange()
    {
        using var play = new Play();
        play.SkipCinematic();
        var audio = AudioManager.Instance;
        Assert.Single(Object.FindObjectsByType<AudioManager>(FindObjectsSortMode.None));
        // Snapshot of the manager's own list and of the runtime's live instances before asking for
        // an event that already has an instance.
        int count = audio.eventInstances.Count, live = RuntimeManager.Instances.Count();
        audio.CreateEventInstance(audio.GetSoundReference("AmbianceEvents", AudioData.Type.EVENT_INSTANCE, "Wind2D_Ambiance"));
        Assert.Equal(count, audio.eventInstances.Count);
        // Asking again reuses the existing instance: neither count grows.
        Assert.Equal(live, RuntimeManager.Instances.Count());

        AudioManager.AmbianceVolume = 0.4f;
        // Only the Ambiance category changes: the wind follows the new 0.4 while WalkSnow stays at
        // 1.
        audio.SetVolumeAll("Ambiance", AudioManager.AmbianceVolume);
        Assert.Equal(0.4f, Play.Volume("Wind2D_Ambiance"));
        Assert.Equal(1f, Play.Volume("WalkSnow"));

        AudioManager.PrimarySFX = 0.7f;
        play.Player.position = new Vector3(8, 102.05f, -8);
        play.Do("wait 0.2");
        // The new PrimarySFX is applied when the crow sound starts at this spot (volume 0.7), with
        // no SetVolumeAll call.
        Assert.Contains("Log: FMOD start event:/SFX/World/Crow_SFX (volume 0.7)", play.Log);

        play.Do("key escape", "click ToMenu");
        // After the scene change, every remaining instance belongs to the main menu theme, so the
        // game's instances were released. One AudioManager still exists.
        Assert.DoesNotContain(AudioManager.Instance.eventInstances, i => { i.getDescription(out var d); d.getPath(out var p); return !p.Contains("MainMenuTheme"); });
        Assert.Single(Object.FindObjectsByType<AudioManager>(FindObjectsSortMode.None));
    }

    [Fact]
    public void TheAmbientZoneIsHeardOnlyInsideAndThePauseMenuPausesAndResumesTheSameSounds()
    {
        using var play = new Play();
        play.SkipCinematic().Do("wait 0.2");
        // At spawn, the stream ambiance instance is in the playing state but paused, so it is not
        // heard outside its zone.
        Assert.Contains(RuntimeManager.Instances, i => i.path.Contains("Stream_Ambiance") && i.state == FMOD.Studio.PLAYBACK_STATE.PLAYING && i.paused);
        play.Player.position = new Vector3(15, 102.05f, 14);
        play.Do("wait 0.2");
        // Inside the zone it is unpaused.
        Assert.True(Play.Playing("Stream_Ambiance"));
        play.Do("key escape");
        Assert.False(Play.Playing("Stream_Ambiance"));
        // The pause menu pauses both the zone sound and the wind.
        Assert.False(Play.Playing("Wind2D"));
        play.Do("click Resume");
        Assert.True(Play.Playing("Stream_Ambiance"));
        // Resume brings back the same two sounds.
        Assert.True(Play.Playing("Wind2D"));
        play.Player.position = new Vector3(-15, 102.05f, -15);
        play.Do("wait 0.2");
        Assert.False(Play.Playing("Stream_Ambiance"));
        // Leaving the zone pauses only the stream ambiance; the wind keeps playing.
        Assert.True(Play.Playing("Wind2D"));
    }

    [Fact]
    public void TheAudioCheckPlaysItsSoundAndTheStatusCountersQueueThirstThenHunger()
    {
        using var play = new Play();
        // The interface click is logged at start-up, before the cinematic is skipped.
        Assert.Contains("Log: FMOD start event:/Interface/Click_Interface (volume 1)", play.Log);
        play.SkipCinematic().AfterIntro();
        var status = Object.FindFirstObjectByType<PlayerStatusDialogue>();
        status.thirst = 30.5f;
        play.Do("wait 1.2");
        // Thirst set just above 30 brings the Thirsty thought within 1.2 s.
        Assert.Contains(play.Said, Lines(DialogueCondition.Thirsty));
        status.hunger = 30.2f;
        play.Do("wait 5");
        // Hunger set just above 30 then queues Hungry, which shows once the thirst line has had
        // its five seconds.
        Assert.Contains(play.Said, Lines(DialogueCondition.Hungry));
    }
}
