/*
 * Drives one FMOD event from a trigger volume entered by an object whose tag contains "Player". A
 * one-shot plays on each entry at its category's volume. An event instance is instead created in
 * Start, started silent and paused; entering sets its category volume and unpauses it, and leaving
 * pauses it again. The category is read from the event path.
 */
using System;
using UnityEngine;

public class AudioTriggerZone : MonoBehaviour
{
    [Header("")]
    public bool isTriggered;
    /// <summary>
    /// The event is looked up through fmodEventSO and referenceName, while pausing and volume go
    /// through reference, so both must name the same event.
    /// </summary>
    public AudioData audioData = new AudioData();
    public int indexForEditor;
    // Start is called before the first frame update

    private void Start()
    {
        switch (audioData.type)
        {
            case AudioData.Type.EVENT_INSTANCE:
                AudioManager.Instance.CreateEventInstance(AudioManager.Instance.GetSoundReference(
                    audioData.fmodEventSO,audioData.type,audioData.referenceName));
                AudioManager.Instance.SetPause(audioData.reference,true);
                // Started while paused, so entering the zone only has to unpause it.
                AudioManager.Instance.PlayInstance(audioData.referenceName, 0);
                break;
        }
    }
    
    private void OnTriggerEnter(Collider other)
    {
        // This is a substring test, so any tag containing "Player" counts.
        if (other.gameObject.tag.Contains("Player"))
        {
            isTriggered = true;
            switch (audioData.type)
            {
                case AudioData.Type.ONESHOT:
                    AudioManager.Instance.PlayOneShot(AudioManager.Instance.GetSoundReference(audioData.fmodEventSO,audioData.type,audioData.referenceName), VolumeSetOneShot());
                    break;
                case AudioData.Type.EVENT_INSTANCE:
                {
                    VolumeSetEventInstance();
                    AudioManager.Instance.SetPause(audioData.reference,false);
                    break;
                }
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject.tag.Contains("Player"))
        {
            isTriggered = false;
            switch (audioData.type)
            {
                case AudioData.Type.EVENT_INSTANCE:
                {
                    AudioManager.Instance.SetPause(audioData.reference,true);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Checks the path for _SFX, _Music, _Ambiance and _Interface in that order and returns the
    /// first match's level, so "event:/Door_SFX_Music" gets PrimarySFX. With no match it logs an
    /// error and returns 0, so the one-shot plays silent.
    /// </summary>
    private float VolumeSetOneShot()
    {
        FMODUnity.EventReference evt = audioData.reference;
        FMODUnity.RuntimeManager.StudioSystem.lookupPath(evt.Guid,out var path);
        if (path.Contains("_SFX"))
        {
            return AudioManager.PrimarySFX;
        }
        if (path.Contains("_Music"))
        {
            return AudioManager.MusicVolume;
        }
        if (path.Contains("_Ambiance"))
        {
            return AudioManager.AmbianceVolume;
        }
        if (path.Contains("_Interface"))
        {
            return AudioManager.InterfaceVolume;
        }
        Debug.LogError("No matching volume was found");
        return 0;
    }
    /// <summary>
    /// Uses the same order as VolumeSetOneShot, but with no match the instance keeps its current
    /// volume and nothing is logged.
    /// </summary>
    private void VolumeSetEventInstance()
    {
        FMODUnity.EventReference evt = audioData.reference;
        FMODUnity.RuntimeManager.StudioSystem.lookupPath(evt.Guid,out var path);
        if (path.Contains("_SFX"))
        {
            AudioManager.Instance.SetVolume(audioData.reference,AudioManager.PrimarySFX);
        }
        else if (path.Contains("_Music"))
        {
            AudioManager.Instance.SetVolume(audioData.reference,AudioManager.MusicVolume);
        }
        else if (path.Contains("_Ambiance"))
        {
            AudioManager.Instance.SetVolume(audioData.reference,AudioManager.AmbianceVolume);
        }
        else if (path.Contains("_Interface"))
        {
            AudioManager.Instance.SetVolume(audioData.reference,AudioManager.InterfaceVolume);
        }
    }
}

/// <summary>
/// Holds the inspector settings for one zone's sound: the asset and name to look it up by, one-shot
/// or long-lived instance, and the reference used for pausing and volume.
/// </summary>
[System.Serializable]
public class AudioData
{
    public enum Type{ONESHOT,EVENT_INSTANCE}
    
    public FmodEventSO fmodEventSO;
    public Type type;

    public FMODUnity.EventReference reference;

    public string referenceName;
}
