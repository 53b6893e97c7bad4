/*
 * Keeps one persistent audio manager that wraps the FMOD Studio runtime. It finds event references
 * through a list of FmodEventSO assets, creates long-lived event instances and tracks them in one
 * list. Callers can then play, pause, stop, set volume or set parameters on those instances by
 * matching a text fragment or an event reference against each instance's event path. Instance
 * creates the manager from a Resources prefab on first use, and Awake keeps the first copy and
 * destroys later ones. When the active scene changes, every tracked instance is stopped and
 * released and the voice line queue is cleared.
 */
using System.Collections.Generic;
using FMOD.Studio;
using FMODUnity;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.SceneManagement;

/// <summary>
/// Awake and the scene-change handler both read the VoicelinesManager from this same GameObject,
/// and this attribute keeps one present.
/// </summary>
[RequireComponent(typeof(VoicelinesManager))]
public class AudioManager : MonoBehaviour
{
    //How to use AudioManager :
    /*
    - There's two way to find your audio, you can use an enum and the SO will provide all the data relative to
    that enum type and his name, or you can use the name of the FMODEvent even if your SO doesn't have the right
    enum. Only one infos are mandatory and nor the type, nor the name.
    If you use the name as string, you need to make sure your path is correct and since we set the reference as
    Unity Editor, the name cannot change it's case or you would created some issue in communication between the AudioManager
    and FMOD.
    */
    
    private static AudioManager m_instance;

    /// <summary>
    /// Static volume levels, kept between 0 and 1 in the inspector, are shared across scenes.
    /// Callers such as AudioTriggerZone and PlayUISound read them when choosing a volume for an
    /// event's category.
    /// </summary>
    [Range(0,1)]
    [SerializeField] private static float masterVolume = 1;
    [Range(0,1)]
    [SerializeField] private static float ambianceVolume = 1;
    [Range(0,1)]
    [SerializeField] private static float interfaceVolume = 1;
    [Range(0,1)]
    [SerializeField] private static float musicVolume = 1;
    [Range(0,1)]
    [SerializeField] private static float primarySFX = 1;

   public VoicelinesManager voicelinesManager;

    [SerializeField]
    private List<FmodEventSO> listSO;
    
    /// <summary>
    /// Holds every instance made through CreateEventInstance, at most one per event path because
    /// duplicates are released there. The name-based methods below scan it in order and act on
    /// every match, not just the first.
    /// </summary>
    public List<EventInstance> eventInstances = new List<EventInstance>();
    /// <summary>
    /// Holds the instances paused by PauseAllRunning or TogglePauseAllRunning, so that only those
    /// are resumed later. They also stay in eventInstances.
    /// </summary>
    private List<EventInstance> eventInstancesPauseOnMenu = new List<EventInstance>();
    public static AudioManager Instance
    {
        get
        {
            //Load instance if null.
            if (m_instance == null)
            {
                // Instantiating the prefab runs the new copy's Awake during Instantiate, which
                // sets m_instance, so the getter returns that copy right away. The prefab must
                // exist at Resources/Audio/AudioManager.
                Instantiate(Resources.Load("Audio/AudioManager", typeof(GameObject)) as GameObject).name = "AudioManager";
            }
            return m_instance;
        }
        private set
        {
            m_instance = value;
        }
    }
    public static float MasterVolume
    {
        get => masterVolume;
        set => masterVolume = value;
    }

    public static float AmbianceVolume
    {
        get => ambianceVolume;
        set => ambianceVolume = value;
    }

    public static float InterfaceVolume
    {
        get => interfaceVolume;
        set => interfaceVolume = value;
    }

    public static float MusicVolume
    {
        get => musicVolume;
        set => musicVolume = value;
    }

    public static float PrimarySFX
    {
        get => primarySFX;
        set => primarySFX = value;
    }
    void Awake()
    {
        // Manage instance of the Audio Manager
        if (m_instance == null || m_instance == this)
        {
            DontDestroyOnLoad(this);
            m_instance = this;
        }
        else
        {
            // The kept manager keeps its own VoicelinesManager; this duplicate goes away.
            Destroy(this.gameObject);
            return;
        }

        // m_instance is this by now, so Instance returns this object without loading the prefab.
        Instance.voicelinesManager = GetComponent<VoicelinesManager>();
    }

    void Start()
    {
        // Once subscribed, CleanUp runs on every active scene change; OnDestroy removes the
        // handler.
        SceneManager.activeSceneChanged += CleanUp;
    }

    //Utils For Sounds : 
    public EventReference GetSoundReference(string _nameSO,AudioData.Type _type, string _nameRef)
    {
        // Picks the first listed FmodEventSO whose asset name contains _nameSO, then the first of
        // its references of _type whose event path contains _nameRef; for example, "Ambiance"
        // matches an asset named "AmbianceEvents". If no asset matches, the lookup returns null
        // and the call on it throws a NullReferenceException.
        return Instance.GetObjectEventList(_nameSO).GetEventReference(_type, _nameRef);
    }
    
    public EventReference GetSoundReference(FmodEventSO _SO,AudioData.Type _type, string _nameRef)
    {
        // Matches by the given asset's name rather than by the asset object, so any listed asset
        // whose name contains that name is used.
        return Instance.GetObjectEventList(_SO).GetEventReference(_type, _nameRef);
    }
    /// <summary>
    /// Linear scan in list order where the first name containing the fragment wins, so a short
    /// fragment can match an earlier asset. Returns null when nothing matches.
    /// </summary>
    private FmodEventSO GetObjectEventList(string _name)
    {
        for (int i = 0; i < listSO.Count; i++)
        {
            if (listSO[i].name.Contains(_name))
            {
                return listSO[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Same scan as the string overload, but it logs when an asset is found and warns when none is.
    /// </summary>
    private FmodEventSO GetObjectEventList(FmodEventSO _SO)
    {
        for (int i = 0; i < listSO.Count; i++)
        {
            if (listSO[i].name.Contains(_SO.name))
            {
                Debug.Log("List does exist");
                return listSO[i];
            }
        }

        Debug.LogWarning("The string Argument for the name of eventList is Incorrect");
        return null;
    }
    public void LoadBank(string _name)
    {
        // Loads the bank without preloading its sample data. It logs only if the runtime already
        // reports the bank as loaded, and says nothing otherwise.
        RuntimeManager.LoadBank(_name, false);
        if (RuntimeManager.HasBankLoaded(_name))
        {
            Debug.Log("Bank name : " + _name + " Is loaded");
        }

        return;
    }

    /// <summary>
    /// The default position is the zero vector, so a one-shot called without a position plays at
    /// the world origin.
    /// </summary>
    public void PlayOneShot(EventReference _reference, Vector3 _position = new Vector3())
    {
        RuntimeManager.PlayOneShot(_reference,_position);
    }
    /// <summary>
    /// _volume is passed straight to FMOD, so callers supply the category level themselves, as
    /// PlayUISound does with InterfaceVolume.
    /// </summary>
    public void PlayOneShot(EventReference _reference,float _volume, Vector3 _position = new Vector3())
    {
        RuntimeManager.PlayOneShot(_reference,_volume,_position);
    }
    

    public void CreateEventInstance(EventReference _reference)
    {
        var instance = RuntimeManager.CreateInstance(_reference);
        // DoesExist compares exact event paths, so a second call for an event already tracked
        // releases the new instance at once and keeps the first. For example, two scripts creating
        // the same ambiance event still leave one tracked instance.
        if (Instance.DoesExist(instance))
        {
            instance.release();
            instance.clearHandle();
        }
        else
        {
            eventInstances.Add(instance);
        }
    }

    /// <summary>
    /// Acts on every tracked instance whose event path contains _name. Instances already starting
    /// or playing are left alone, so calling this again neither restarts them nor changes their
    /// volume. Any other state, such as stopped or sustaining, gets the new volume and is started.
    /// </summary>
    public void PlayInstance(string _name,float _volume)
    {
        foreach (var item in eventInstances)
        {
            item.getDescription(out var evtDesc);
            evtDesc.getPath(out var path);
            if (path.Contains(_name))
            {
                item.getPlaybackState(out var playbackState);
                switch (playbackState)
                {
                    case PLAYBACK_STATE.STARTING :
                        break;
                    case PLAYBACK_STATE.PLAYING:
                        break;
                    default:
                        item.setVolume(_volume);
                        item.start();
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Applies the same rule to an instance the caller holds, whether or not it is tracked in
    /// eventInstances.
    /// </summary>
    public void PlayInstance(EventInstance _instance, float _volume)
    {
        _instance.getPlaybackState(out var playbackState);
        switch (playbackState)
        {
            case PLAYBACK_STATE.STARTING :
                break;
            case PLAYBACK_STATE.PLAYING:
                break;
            default:
                _instance.setVolume(_volume);
                _instance.start();
                break;
        }
    }

    public void PlayUISound(string _name)
    {
        // Searches the event list asset whose name contains "InterfaceEvent" for a one-shot whose
        // path contains _name, then plays it at the origin at InterfaceVolume.
        Instance.PlayOneShot(Instance.GetSoundReference("InterfaceEvent",AudioData.Type.ONESHOT, _name),InterfaceVolume);
    }
    /// <summary>
    /// Sets the volume of every tracked instance whose path contains the fragment. SetVolumeAll
    /// runs the same match, so a folder fragment reaches every tracked event under that folder.
    /// </summary>
    public void SetVolume(string _nameEvent,float _volume)
    {
        foreach (var item in eventInstances)
        {
            item.getDescription(out var evtDesc);
            evtDesc.getPath(out var path);
            if (path.Contains(_nameEvent))
            {
                item.setVolume(_volume);
            }
        }
    }

    public void SetVolumeAll(string _bankType, float _volume)
    {
        foreach (var item in eventInstances)
        {
            item.getDescription(out var evtDesc);
            evtDesc.getPath(out var path);
            
            if (path.Contains(_bankType))
            {
                item.setVolume(_volume);
            }
        }
    }
    /// <summary>
    /// Resolves the reference's GUID to its path, once per instance, then sets the volume on each
    /// tracked instance whose path contains that path. Because the match is by containment,
    /// "event:/SFX/Door" also changes an instance of "event:/SFX/Door2".
    /// </summary>
    public void SetVolume(EventReference _reference,float _volume)
    {
        foreach (var item in eventInstances)
        {
            item.getDescription(out var evtDesc);
            evtDesc.getPath(out var path);
            RuntimeManager.StudioSystem.lookupPath(_reference.Guid,out var eventReferencePath);

            if (path.Contains(eventReferencePath))
            {
                item.setVolume(_volume);
            }
        }
    }

    /// <summary>
    /// Global parameters live on the Studio system and apply to every event that uses them, tracked
    /// or not.
    /// </summary>
    public void SetGlobalContinuousParameter(string _parameterName,float _parameterValue)
    {
        RuntimeManager.StudioSystem.setParameterByName(_parameterName,_parameterValue);
    }

    public void GetGlobalContinuousParameter(string _parameterName,out float _parameterValue)
    {
        RuntimeManager.StudioSystem.getParameterByName(_parameterName,out _parameterValue);
    }
    
    public void SetGlobalDiscreteParameter(string _parameterName,int _parameterValue)
    {
        // The int is widened to float for FMOD, and the matching getter returns a float.
        RuntimeManager.StudioSystem.setParameterByName(_parameterName,_parameterValue);
    }

    public void GetGlobalDiscreteParameter(string _parameterName,out float _parameterValue)
    {
        RuntimeManager.StudioSystem.getParameterByName(_parameterName, out _parameterValue);
    }
    
    public void SetGlobalLabelParameter(string _parameterName,string _parameterValue)
    {
        RuntimeManager.StudioSystem.setParameterByNameWithLabel(_parameterName,_parameterValue);
    }
    
    public void GetGlobalLabelParameter(string _parameterName, int _labelIndex, out string _parameterValue)
    {
        // Returns the label at _labelIndex in the parameter's label list, which is not necessarily
        // the label currently set.
        RuntimeManager.StudioSystem.getParameterLabelByName(_parameterName,_labelIndex,out _parameterValue);
    }
    
    /// <summary>
    /// Local setters and getters match instances the same way as SetVolume, by path fragment or by
    /// the path of a reference, and act on each match.
    /// </summary>
    public void SetLocalContinuousParameter(string _nameEvent,string _parameterName,float _parameterValue)
    {
        foreach (var item in eventInstances)
        {
            item.getDescription(out var evtDesc);
            evtDesc.getPath(out var path);
            if (path.Contains(_nameEvent))
            {
                item.setParameterByName(_parameterName,_parameterValue);
            }
        }
    }
    public void SetLocalContinuousParameter(EventReference _reference, string _parameterName, float _parameterValue)
    {
        foreach (var item in eventInstances)
        {
            item.getDescription(out var evtDesc);
            evtDesc.getPath(out var path);
            RuntimeManager.StudioSystem.lookupPath(_reference.Guid,out var eventReferencePath);

            if (path.Contains(eventReferencePath))
            {
                item.setParameterByName(_parameterName,_parameterValue);
            }
        }
    }
    
    public void GetLocalContinuousParameter(EventReference _reference,string _parameterName,out float _parameterValue)
    {
        // Starts at 0 and is overwritten by each matching instance. The result is therefore the
        // value from the last match in list order, or 0 when no instance matches.
        _parameterValue = 0;
        foreach (var item in eventInstances)
        {
            item.getDescription(out var evtDesc);
            evtDesc.getPath(out var path);
            RuntimeManager.StudioSystem.lookupPath(_reference.Guid,out var eventReferencePath);

            if (path.Contains(eventReferencePath))
            {
                item.getParameterByName(_parameterName,out _parameterValue);
            }
        }
    }
    public void GetLocalContinuousParameter(string _nameEvent, string _parameterName, out float _parameterValue)
    {
        _parameterValue = 0;

        foreach (var item in eventInstances)
        {
            item.getDescription(out var evtDesc);
            evtDesc.getPath(out var path);
            if (path.Contains(_nameEvent))
            {
                item.getParameterByName(_parameterName,out _parameterValue);
            }
        }
    }
    public void SetLocalDiscreteParameter(string _nameEvent,string _parameterName,int _parameterValue)
    {
        foreach (var item in eventInstances)
        {
            item.getDescription(out var evtDesc);
            evtDesc.getPath(out var path);
            if (path.Contains(_nameEvent))
            {
                item.setParameterByName(_parameterName,_parameterValue);
            }
        }
    }
    public void SetLocalDiscreteParameter(EventReference _reference, string _parameterName, int _parameterValue)
    {
        foreach (var item in eventInstances)
        {
            item.getDescription(out var evtDesc);
            evtDesc.getPath(out var path);
            RuntimeManager.StudioSystem.lookupPath(_reference.Guid,out var eventReferencePath);

            if (path.Contains(eventReferencePath))
            {
                item.setParameterByName(_parameterName,_parameterValue);
            }
        }
    }
    
    /// <summary>
    /// Returns a float because FMOD reads parameter values as floats; it follows the same
    /// last-match-or-0 rule.
    /// </summary>
    public void GetLocalDiscreteParameter(EventReference _reference,string _parameterName,out float _parameterValue)
    {
        _parameterValue = 0;
        foreach (var item in eventInstances)
        {
            item.getDescription(out var evtDesc);
            evtDesc.getPath(out var path);
            RuntimeManager.StudioSystem.lookupPath(_reference.Guid,out var eventReferencePath);

            if (path.Contains(eventReferencePath))
            {
                item.getParameterByName(_parameterName,out _parameterValue);
            }
        }
    }
    public void GetLocalDiscreteParameter(string _nameEvent, string _parameterName, out float _parameterValue)
    {
        _parameterValue = 0;

        foreach (var item in eventInstances)
        {
            item.getDescription(out var evtDesc);
            evtDesc.getPath(out var path);
            if (path.Contains(_nameEvent))
            {
                item.getParameterByName(_parameterName,out _parameterValue);
            }
        }
    }
    
    public void SetLocalLabelParameter(string _nameEvent,string _parameterName,string _parameterValue)
    {
        foreach (var item in eventInstances)
        {
            item.getDescription(out var evtDesc);
            evtDesc.getPath(out var path);
            if (path.Contains(_nameEvent))
            {
                // Logs FMOD's returned result for each matching instance.
                Debug.Log(item.setParameterByNameWithLabel(_parameterName, _parameterValue));
            }
        }
    }
    public void SetLocalLabelParameter(EventReference _reference, string _parameterName, string _parameterValue)
    {
        foreach (var item in eventInstances)
        {
            item.getDescription(out var evtDesc);
            evtDesc.getPath(out var path);
            RuntimeManager.StudioSystem.lookupPath(_reference.Guid,out var eventReferencePath);

            if (path.Contains(eventReferencePath))
            {
                item.setParameterByNameWithLabel(_parameterName,_parameterValue);
            }
        }
    }

    
    /// <summary>
    /// Pausing keeps the instance where it is, so unpausing continues from that point.
    /// AudioTriggerZone uses the reference overload when the player enters or leaves a zone.
    /// </summary>
    public void SetPause(string _nameEvent, bool _paused)
    {
        foreach (var item in eventInstances)
        {
            item.getDescription(out var evtDesc);
            evtDesc.getPath(out var path);
            if (path.Contains(_nameEvent))
            {
                item.setPaused(_paused);
            }
        }
    }
    public void SetPause(EventReference _evtRef, bool _paused)
    {
        foreach (var item in eventInstances)
        {
            item.getDescription(out var evtDesc);
            evtDesc.getPath(out var path);
            RuntimeManager.StudioSystem.lookupPath(_evtRef.Guid,out var eventReferencePath);

            if (path.Contains(eventReferencePath))
            {
                item.setPaused(_paused);
            }
        }
    }


    public void PauseAllRunning()
    {
        foreach (var item in eventInstances)
        {
            item.getPlaybackState(out PLAYBACK_STATE playbackState);

            // Only instances in the PLAYING state are paused and remembered, so instances that are
            // stopped stay out of the resume list.
            if (playbackState == PLAYBACK_STATE.PLAYING)
            {
                item.setPaused(true);
                eventInstancesPauseOnMenu.Add(item);
            }
        }
    }
    
    /// <summary>
    /// Resumes only the remembered instances, then empties the list so the next pause starts fresh.
    /// </summary>
    public void UnPauseAllRunning()
    {
        foreach (var item in eventInstancesPauseOnMenu)
        {
            item.getPlaybackState(out PLAYBACK_STATE playbackState);
            item.setPaused(false);
        }
        eventInstancesPauseOnMenu.Clear();
    }
    
     public void TogglePauseAllRunning()
    {
        // An empty remembered list makes this call pause; otherwise it resumes. Pauses made
        // through SetPause are not remembered and do not affect the choice.
        if (eventInstancesPauseOnMenu.Count <= 0)
        {
            foreach (var item in eventInstances)
            {
                item.getPlaybackState(out PLAYBACK_STATE playbackState);

                if (playbackState == PLAYBACK_STATE.PLAYING)
                {
                    item.setPaused(true);
                    eventInstancesPauseOnMenu.Add(item);
                }
            }
        }
        else
        {
            foreach (var item in eventInstancesPauseOnMenu)
            {
                item.getPlaybackState(out PLAYBACK_STATE playbackState);
                item.setPaused(false);
            }
            eventInstancesPauseOnMenu.Clear();
        }
    }

    public void StopEvent(string _nameEvent, STOP_MODE _stopMode)
    {
        foreach (var item in eventInstances)
        {
            item.getDescription(out var evtDesc);
            evtDesc.getPath(out var path);
            if (path.Contains(_nameEvent))
            {
                // Any mode other than ALLOWFADEOUT stops immediately. The instance stays in
                // eventInstances, so PlayInstance can start it again.
                if (_stopMode == STOP_MODE.ALLOWFADEOUT)
                {
                    item.stop(STOP_MODE.ALLOWFADEOUT);
                }
                else
                {
                    item.stop(STOP_MODE.IMMEDIATE);
                }
            }
        }
    }

    /// <summary>
    /// Stops and releases every tracked and remembered instance so none carry into the next scene.
    /// Both lists end empty, and the voice lines still queued are dropped with them.
    /// </summary>
    private void CleanUp(Scene _s1, Scene _s2)
    {
        foreach (var item in eventInstances)
        {
            item.stop(STOP_MODE.IMMEDIATE);
            item.clearHandle();
            item.release();
        }

        foreach (var item in eventInstancesPauseOnMenu)
        {
            item.stop(STOP_MODE.IMMEDIATE);
            item.clearHandle();
            item.release();
        }
        // Both lists are emptied after release, so DoesExist finds no leftovers when the next
        // scene creates its instances.
        eventInstances.Clear();
        eventInstancesPauseOnMenu.Clear();
        // Re-reads the VoicelinesManager from this GameObject before clearing its queue.
        Instance.voicelinesManager = GetComponent<VoicelinesManager>();
        Instance.voicelinesManager.ClearQueue();
    }
    
    /// <summary>
    /// Does the same stop and release for the tracked list only; the pause list and voice lines are
    /// left as they are.
    /// </summary>
    private void CleanUp()
    {
        foreach (var item in eventInstances)
        {
            item.stop(STOP_MODE.IMMEDIATE);
            item.clearHandle();
            item.release();
        }

        eventInstances.Clear();
    }

    private void OnDestroy()
    {
        // Unsubscribes so the static scene event no longer calls a destroyed manager.
        SceneManager.activeSceneChanged -= CleanUp;
    }

    public bool DoesExist(EventInstance _eventInstance)
    {
        // Compares the full path of the given instance with each tracked path by exact equality,
        // unlike the fragment matching elsewhere, and returns true at the first equal path.
        _eventInstance.getDescription(out var desc);
        desc.getPath(out var path);
        
        foreach (var item in eventInstances)
        {
            item.getDescription(out var desc2);
            desc2.getPath(out var path2);

            if (path.Equals(path2))
            {
                return true;
            }
        }

        return false;
    }
}
