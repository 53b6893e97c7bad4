// Stand-in of FMOD Studio and its Unity integration (FMOD, FMOD.Studio, FMODUnity): events of the game's event
// list (paths and GUIDs, registered by the host program), instances with real state (created, playing, paused,
// stopped, volume, parameters), global parameters and labels. There is no sound device: starts and stops are
// written to the log, and an event with a length stops by itself after it.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace FMOD
{
    /// <summary>
    /// Every EventInstance call looks its handle up in RuntimeManager's table. An instance is freed
    /// once it is both released and stopped, in either order. After that, each call on the instance
    /// returns ERR_INVALID_HANDLE and changes nothing. Reset empties that table, the event list,
    /// the banks and the global parameters together. An event's GUID comes from the MD5 hash of its
    /// path, so registering the same path twice gives the same GUID and replaces the stored length.
    /// </summary>
    public enum RESULT { OK, ERR_INVALID_HANDLE, ERR_EVENT_NOTFOUND, ERR_INVALID_PARAM }

    [Serializable]
    public struct GUID : IEquatable<GUID>
    {
        public int Data1, Data2, Data3, Data4;
        public GUID(Guid g)
        {
            var b = g.ToByteArray();
            Data1 = BitConverter.ToInt32(b, 0); Data2 = BitConverter.ToInt32(b, 4); Data3 = BitConverter.ToInt32(b, 8); Data4 = BitConverter.ToInt32(b, 12);
        }
        public bool IsNull => Data1 == 0 && Data2 == 0 && Data3 == 0 && Data4 == 0;
        public bool Equals(GUID o) => Data1 == o.Data1 && Data2 == o.Data2 && Data3 == o.Data3 && Data4 == o.Data4;
        public override bool Equals(object o) => o is GUID g && Equals(g);
        public override int GetHashCode() => HashCode.Combine(Data1, Data2, Data3, Data4);
        public override string ToString()
        {
            var b = new byte[16];
            BitConverter.GetBytes(Data1).CopyTo(b, 0); BitConverter.GetBytes(Data2).CopyTo(b, 4);
            BitConverter.GetBytes(Data3).CopyTo(b, 8); BitConverter.GetBytes(Data4).CopyTo(b, 12);
            return "{" + new Guid(b) + "}";
        }
    }
}

namespace FMOD.Studio
{
    public enum PLAYBACK_STATE { PLAYING, SUSTAINING, STOPPED, STARTING, STOPPING }
    public enum STOP_MODE { ALLOWFADEOUT, IMMEDIATE }

    public struct EventDescription
    {
        internal string path;
        public RESULT getPath(out string p) { p = path; return path == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK; }
        public bool isValid() => path != null;
    }

    public struct EventInstance
    {
        internal int handle;
        FMODUnity.RuntimeManager.Instance State => FMODUnity.RuntimeManager.Get(handle);
        public bool isValid() => State != null;
        public RESULT getDescription(out EventDescription d) { d = new EventDescription { path = State?.path }; return d.path == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK; }
        public RESULT getPlaybackState(out PLAYBACK_STATE s) { s = State?.state ?? PLAYBACK_STATE.STOPPED; return State == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK; }
        public RESULT start() { var s = State; if (s == null) return RESULT.ERR_INVALID_HANDLE; s.Start(); return RESULT.OK; }
        /// <summary>
        /// The stop mode is ignored and the instance becomes STOPPED at once, unlike FMOD, where
        /// ALLOWFADEOUT passes through STOPPING while the fade plays out.
        /// </summary>
        public RESULT stop(STOP_MODE mode) { var s = State; if (s == null) return RESULT.ERR_INVALID_HANDLE; s.Stop(mode); return RESULT.OK; }
        public RESULT setPaused(bool p) { var s = State; if (s == null) return RESULT.ERR_INVALID_HANDLE; s.SetPaused(p); return RESULT.OK; }
        public RESULT setVolume(float v) { var s = State; if (s == null) return RESULT.ERR_INVALID_HANDLE; s.volume = v; return RESULT.OK; }
        /// <summary>
        /// Any name is stored without a check and ignoreSeekSpeed has no effect, whereas FMOD
        /// rejects a parameter name that the event does not define.
        /// </summary>
        public RESULT setParameterByName(string n, float v, bool ignoreSeekSpeed = false) { var s = State; if (s == null) return RESULT.ERR_INVALID_HANDLE; s.parameters[n] = v; return RESULT.OK; }
        public RESULT getParameterByName(string n, out float v) { v = 0; var s = State; if (s == null) return RESULT.ERR_INVALID_HANDLE; return s.parameters.TryGetValue(n, out v) ? RESULT.OK : RESULT.ERR_EVENT_NOTFOUND; }
        public RESULT setParameterByNameWithLabel(string n, string label, bool ignoreSeekSpeed = false)
        {
            var s = State; if (s == null) return RESULT.ERR_INVALID_HANDLE;
            s.labels[n] = label; return RESULT.OK;
        }
        /// <summary>
        /// The position is dropped and no 3D state is kept, whereas FMOD stores these attributes to
        /// place the instance in space.
        /// </summary>
        public RESULT set3DAttributes(ATTRIBUTES_3D a) => State == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        public RESULT release() { var s = State; if (s == null) return RESULT.ERR_INVALID_HANDLE; s.released = true; if (s.state == PLAYBACK_STATE.STOPPED) FMODUnity.RuntimeManager.Free(handle); return RESULT.OK; }
        public void clearHandle() { handle = 0; }
    }

    public struct ATTRIBUTES_3D { public Vector3 position; }

    public class System
    {
        internal readonly Dictionary<string, float> parameters = new Dictionary<string, float>();
        internal readonly Dictionary<string, string> labelValues = new Dictionary<string, string>();
        internal readonly Dictionary<string, List<string>> labels = new Dictionary<string, List<string>>();
        public RESULT lookupPath(GUID id, out string path)
        {
            path = FMODUnity.RuntimeManager.PathOf(id);
            return path == null ? RESULT.ERR_EVENT_NOTFOUND : RESULT.OK;
        }
        public RESULT setParameterByName(string n, float v, bool ignoreSeekSpeed = false) { parameters[n] = v; return RESULT.OK; }
        public RESULT getParameterByName(string n, out float v) => parameters.TryGetValue(n, out v) ? RESULT.OK : RESULT.ERR_EVENT_NOTFOUND;
        public RESULT setParameterByNameWithLabel(string n, string label, bool ignoreSeekSpeed = false)
        {
            if (labels.TryGetValue(n, out var l))
            {
                int i = l.IndexOf(label);
                if (i < 0) return RESULT.ERR_INVALID_PARAM;
                parameters[n] = i;
            }
            labelValues[n] = label;
            return RESULT.OK;
        }
        public RESULT getParameterLabelByName(string n, int index, out string label)
        {
            label = labels.TryGetValue(n, out var l) && index >= 0 && index < l.Count ? l[index] : null;
            return label == null ? RESULT.ERR_INVALID_PARAM : RESULT.OK;
        }
        /// <summary>The label a labelled global parameter holds now (host side).</summary>
        public string LabelOf(string n) => labelValues.TryGetValue(n, out var l) ? l : null;
    }
}

namespace FMODUnity
{
    using FMOD;
    using FMOD.Studio;

    [Serializable]
    public struct EventReference
    {
        public GUID Guid;
        public string Path;
        public bool IsNull => Guid.IsNull;
        public override string ToString() => Guid.ToString();
    }

    public class EventNotFoundException : Exception
    {
        public EventNotFoundException(string m) : base(m) { }
    }

    public static class RuntimeManager
    {
        internal class Instance
        {
            public string path; public float length; public PLAYBACK_STATE state = PLAYBACK_STATE.STOPPED;
            public bool paused, released; public float volume = 1, elapsed;
            public readonly Dictionary<string, float> parameters = new Dictionary<string, float>();
            public readonly Dictionary<string, string> labels = new Dictionary<string, string>();
            public int handle;
            public void Start()
            {
                state = PLAYBACK_STATE.PLAYING; elapsed = 0;
                string label = path.Contains("Voiceline") && StudioSystem.LabelOf("VoicelinePara") is string l ? $" [{l}]" : "";
                Log($"FMOD start {path} (volume {volume:0.##}){label}{(paused ? " paused" : "")}");
            }
            public void Stop(STOP_MODE m)
            {
                if (state == PLAYBACK_STATE.STOPPED) return;
                state = PLAYBACK_STATE.STOPPED; Log($"FMOD stop {path}");
                if (released) Free(handle);
            }
            public void SetPaused(bool p)
            {
                if (paused == p) return;
                paused = p;
                if (state == PLAYBACK_STATE.PLAYING) Log($"FMOD {(p ? "pause" : "resume")} {path}");
            }
        }

        static readonly Dictionary<GUID, (string path, float length)> events = new Dictionary<GUID, (string, float)>();
        static readonly Dictionary<int, Instance> instances = new Dictionary<int, Instance>();
        static readonly HashSet<string> banks = new HashSet<string>();
        static int nextHandle = 1;
        public static FMOD.Studio.System StudioSystem { get; private set; } = new FMOD.Studio.System();
        static void Log(string m) => Engine.LogSink(LogType.Log, m);

        // ---------- the host's side ----------
        /// <summary>Adds an event of the project's event list; length in seconds, 0 for one that plays until stopped.</summary>
        public static EventReference RegisterEvent(string path, float length)
        {
            var guid = new GUID(new Guid(global::System.Security.Cryptography.MD5.HashData(global::System.Text.Encoding.UTF8.GetBytes(path))));
            events[guid] = (path, length);
            return new EventReference { Guid = guid, Path = path };
        }
        /// <summary>Declares the labels of a labelled global parameter.</summary>
        public static void RegisterLabels(string parameter, params string[] labels) => StudioSystem.labels[parameter] = labels.ToList();
        /// <summary>Live instances (host side), for showing what plays.</summary>
        public static IEnumerable<(string path, PLAYBACK_STATE state, bool paused, float volume)> Instances =>
            instances.Values.Select(i => (i.path, i.state, i.paused, i.volume));
        internal static string PathOf(GUID id) => events.TryGetValue(id, out var e) ? e.path : null;
        internal static Instance Get(int h) => h != 0 && instances.TryGetValue(h, out var i) ? i : null;
        internal static void Free(int h) => instances.Remove(h);
        internal static void Step()
        {
            foreach (var i in instances.Values.ToList())
            {
                if (i.state != PLAYBACK_STATE.PLAYING || i.paused || i.length <= 0) continue;
                i.elapsed += Time.unscaledDeltaTime;
                if (i.elapsed >= i.length) i.Stop(STOP_MODE.IMMEDIATE);
            }
        }
        internal static void Reset() { instances.Clear(); events.Clear(); banks.Clear(); StudioSystem = new FMOD.Studio.System(); }

        // ---------- the game's side ----------
        public static EventInstance CreateInstance(EventReference r)
        {
            if (!events.TryGetValue(r.Guid, out var e)) throw new EventNotFoundException($"[FMOD] Event not found: {r.Guid}");
            var i = new Instance { path = e.path, length = e.length, handle = nextHandle++ };
            instances[i.handle] = i;
            return new EventInstance { handle = i.handle };
        }
        public static void PlayOneShot(EventReference r, Vector3 position = default) => PlayOneShot(r, 1f, position);
        /// <summary>Creates an instance at the given volume, starts it and releases it, as the other one-shot does at volume 1.</summary>
        public static void PlayOneShot(EventReference r, float volume, Vector3 position = default)
        {
            if (!events.ContainsKey(r.Guid)) { Debug.LogWarning($"[FMOD] Event not found: {r.Guid}"); return; }
            var inst = CreateInstance(r);
            inst.set3DAttributes(new ATTRIBUTES_3D { position = position });
            inst.setVolume(volume);
            inst.start();
            inst.release();
        }
        /// <summary>
        /// Only the name is recorded and loadSamples is ignored, whereas FMOD reads and loads the
        /// bank.
        /// </summary>
        public static void LoadBank(string name, bool loadSamples = false) => banks.Add(name);
        public static bool HasBankLoaded(string name) => banks.Contains(name);
    }
}
