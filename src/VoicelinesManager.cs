/*
 * Plays queued voiceline labels one at a time through a single FMOD event. Each LateUpdate,
 * BusyCheck looks for that event among AudioManager's instances and marks the manager busy while
 * it is not stopped. When the manager is idle and lines are waiting, GoAhead sets the global label
 * parameter and plays the next one. AddToQueue skips a label already waiting, and
 * PlayStoryVoiceline maps story events to sequences of labels.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VoicelinesManager : MonoBehaviour
{
    Queue<string> voicelinesQueue = new();
    /// <summary>
    /// Holds a label only within GoAhead, between dequeuing and playing.
    /// </summary>
    string currentVoiceline = string.Empty;
    bool busy = false;
    private void LateUpdate()
    {
        QueueChecker();
    }
    public void AddToQueue(string _labelValue)
    {
        // i counts queued labels that differ from the new one, and the label is enqueued only when
        // every queued label differs. Example: with the queue A, B, adding C brings i to 2 and
        // enqueues it, while adding A stops at 1 and does nothing. A label that has already been
        // dequeued can be queued again.
        int i = 0;
        if (voicelinesQueue.Count > 0)
        {
            foreach (string _queueItem in voicelinesQueue)
            {
                if (!_labelValue.Equals(_queueItem)) i++;
                if (i == voicelinesQueue.Count)
                {
                    voicelinesQueue.Enqueue(_labelValue);
                    return;
                }
            }
        }
        else voicelinesQueue.Enqueue(_labelValue);
    }
    // On a scene change the old scene's lines are dropped, as its sounds are.
    public void ClearQueue()
    {
        voicelinesQueue.Clear();
        busy = false;
    }
    void BusyCheck()
    {
        // When several instances match, busy reflects the last one checked; when none match, busy
        // keeps its previous value.
        foreach (FMOD.Studio.EventInstance eventInstance in AudioManager.Instance.eventInstances)
        {
            eventInstance.getDescription(out var desc);
            desc.getPath(out var path);
            // Instances are recognised by a substring of their event path.
            if (path.Contains("@VoicelinesMultEvent"))
            {
                eventInstance.getPlaybackState(out var playbackState);
                if (playbackState != FMOD.Studio.PLAYBACK_STATE.STOPPED) busy = true;
                else  busy = false;
            }
        }
    }
    void GoAhead()
    {
        // An event instance is created on every call, before the queue and pause checks.
        AudioManager.Instance.CreateEventInstance(AudioManager.Instance.GetSoundReference("VoicelinesEvents", AudioData.Type.EVENT_INSTANCE, "VoicelinesMultEvent"));
        // While paused, nothing is dequeued, so the line waits for a later frame.
        if (voicelinesQueue.Count > 0 && GameManager.GameState != GameManager.GAME_STATE.PAUSE)
        {
            currentVoiceline = voicelinesQueue.Dequeue();
            AudioManager.Instance.SetGlobalLabelParameter("VoicelinePara", currentVoiceline);
            AudioManager.Instance.PlayInstance("VoicelinesMultEvent", AudioManager.PrimarySFX);
            currentVoiceline = string.Empty;
        }
    }
    void QueueChecker()
    {
        BusyCheck();
        if (!busy)
        {
            if (voicelinesQueue.Count > 0) GoAhead();
        }
    }

    public void PlayStoryVoiceline(StoryEvent _storyEvent)
    {
        switch (_storyEvent)
        {
            case StoryEvent.PlaneCrash:
                AddToQueue("VLMeLeg");
                AddToQueue("VLWhereTeamMates");
                AddToQueue("VLContactRadioStation");
                break;
            case StoryEvent.FoundRadio:
                AddToQueue("VLRadioGotDestroyed");
                AddToQueue("VLFindToolsFixStation");
                break;
            case StoryEvent.Mission:
                AddToQueue("VLObjectiveList");
                break;
            case StoryEvent.BloodOnFloor:
                AddToQueue("VLBloodOf87");
                AddToQueue("VLIShouldGoThisWay");
                break;
            case StoryEvent.Animals:
                AddToQueue("VLBewareAnimals");
                break;
            case StoryEvent.Stats:
                AddToQueue("VLCarefulColdHunger");
                break;
            case StoryEvent.Chalet:
                AddToQueue("VLLodgeDiscovery");
                break;
            case StoryEvent.InChalet:
                AddToQueue("VLBrosDead");
                AddToQueue("VLLetsSearchSmtUseful");
                break;
            case StoryEvent.PickUpRadio:
                AddToQueue("VLBatteryFound");
                break;
            case StoryEvent.ReaparedRadio:
                AddToQueue("VLOnButCantConnect");
                AddToQueue("VLAntenaOnMap");
                AddToQueue("VLAntenaOOP");
                break;
            case StoryEvent.RepairedAntenna:
                AddToQueue("VLNeedToTurnBackOn");
                break;
            // PickUpAntenna, and any story event not listed, queues nothing.
            case StoryEvent.PickUpAntenna:
                break;

        }
    }
}
