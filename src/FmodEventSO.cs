/*
 * Holds two inspector lists of FMOD event references, one for one-shots and one for long-lived
 * instances. It finds a reference in them by a fragment of its event path. AudioManager picks one
 * of these assets by name and then calls GetEventReference on it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;

[System.Serializable]
[CreateAssetMenu(fileName = "FMODEvent", menuName = "Audio/FMODEvent")]
public class FmodEventSO : ScriptableObject
{
    [SerializeField] List<EventReference> oneShotEventReferences;
    [SerializeField] List<EventReference> complexEventReferences;
    /// <summary>
    /// Returns the list object itself, so a caller's edits change the asset's list.
    /// </summary>
    public List<EventReference> GetList(AudioData.Type _type)
    {
        switch (_type)
        {
            case AudioData.Type.ONESHOT:
                return oneShotEventReferences;
            case AudioData.Type.EVENT_INSTANCE:
                return complexEventReferences;
            default :
                return null;
        }
    }

    /// <summary>
    /// Resolves each entry's GUID to its path and returns the first entry whose path contains
    /// _eventName, in list order. With no match, or an unknown type, it returns a default
    /// EventReference that names no event.
    /// </summary>
    public EventReference GetEventReference(AudioData.Type _refType, string _eventName)
    {
        EventReference _evtRef = new EventReference();


        switch (_refType)
        {
            case AudioData.Type.ONESHOT:
            {
                for (int i = 0; i < oneShotEventReferences.Count; i++)
                {
                    FMODUnity.RuntimeManager.StudioSystem.lookupPath(oneShotEventReferences[i].Guid,out var eventReferencePath);
                    if (eventReferencePath.Contains(_eventName))
                    {
                        return oneShotEventReferences[i];
                    }
                }

                return _evtRef;
            }
            case AudioData.Type.EVENT_INSTANCE:
            {
                for (int i = 0; i < complexEventReferences.Count; i++)
                {
                    FMODUnity.RuntimeManager.StudioSystem.lookupPath(complexEventReferences[i].Guid,out var eventReferencePath);
                    if (eventReferencePath.Contains(_eventName))
                    {
                        return complexEventReferences[i];
                    }
                }

                return _evtRef;
            }
            default:
                return _evtRef;
        }
    }

    /// <summary>
    /// The type is given as text. "ONESHOT" is tested before "EVENT_INSTANCE" by containment, so a
    /// string holding both selects the one-shot list, and one holding neither returns the default
    /// reference.
    /// </summary>
    public EventReference GetEventReference(string _refType, string _eventName)
    {
        EventReference _evtRef = new EventReference();


        if (_refType.Contains("ONESHOT"))
        {
            for (int i = 0; i < oneShotEventReferences.Count; i++)
            {
                FMODUnity.RuntimeManager.StudioSystem.lookupPath(oneShotEventReferences[i].Guid,out var eventReferencePath);
                if (eventReferencePath.Contains(_eventName))
                {
                    return oneShotEventReferences[i];
                }
            }

            return _evtRef;
        }

        if (_refType.Contains("EVENT_INSTANCE"))
        {
            for (int i = 0; i < complexEventReferences.Count; i++)
            {
                FMODUnity.RuntimeManager.StudioSystem.lookupPath(complexEventReferences[i].Guid,out var eventReferencePath);
                if (eventReferencePath.Contains(_eventName))
                {
                    return complexEventReferences[i];
                }
            }

            return _evtRef;
        }
        return _evtRef;
    }
}
