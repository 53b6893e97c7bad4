// Stand-in of the smaller Unity packages the scripts use: AI navigation (UnityEngine.AI: the baked NavMesh is the
// scene's walkable ground, the colliders on the Walkable layer; NavMeshAgent moves straight to its destination at
// its speed on that ground; NavMesh.SamplePosition gives the nearest ground point), the VFX Graph's VisualEffect (keeps its properties and play state), XR Core Utils
// (Unity.XR.CoreUtils.GameObjectUtils) and the UnityEngine.XR namespace.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.AI
{
    public struct NavMeshHit
    {
        public Vector3 position { get; internal set; }
        public bool hit { get; internal set; }
        public float distance { get; internal set; }
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;
        /// <summary>The walkable ground point (top of a non-trigger collider on the Walkable layer) nearest below or above the source, within range.</summary>
        public static bool SamplePosition(Vector3 source, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = default;
            if (!NavMeshAgent.Ground(source, maxDistance, null, out Vector3 p)) return false;
            hit = new NavMeshHit { position = p, hit = true, distance = Vector3.Distance(source, p) };
            return true;
        }
    }

    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f, stoppingDistance, baseOffset, radius = 0.5f, height = 2;
        public bool updatePosition = true, updateRotation = true, autoBraking = true;
        [NonSerialized] bool path;
        [NonSerialized] Vector3 dest;
        public bool isStopped { get; set; }
        public bool hasPath => path;
        public bool pathPending => false;
        public Vector3 velocity { get; set; }
        public Vector3 destination { get => dest; set => SetDestination(value); }
        public float remainingDistance => path ? Flat(dest - transform.position).magnitude : 0;
        static Vector3 Flat(Vector3 v) => new Vector3(v.x, 0, v.z);
        public bool SetDestination(Vector3 target) { dest = target; path = true; return true; }
        public void ResetPath() { path = false; velocity = Vector3.zero; }
        public bool Warp(Vector3 p) { transform.position = p; ResetPath(); return true; }

        internal static bool Ground(Vector3 at, float range, Transform ignore, out Vector3 point)
        {
            point = at;
            foreach (var h in Physics.RaycastAll(at + Vector3.up * range, Vector3.down, range * 2, LayerMask.GetMask("Walkable"), QueryTriggerInteraction.Ignore))
            {
                if (ignore != null && h.collider.transform.IsChildOf(ignore)) continue;
                if (h.collider.attachedRigidbody != null && !h.collider.attachedRigidbody.isKinematic) continue;
                point = h.point; return true;
            }
            return false;
        }

        internal static void StepAll()
        {
            float dt = Time.deltaTime;
            if (dt <= 0) return;
            foreach (var a in Engine.AllComponents().OfType<NavMeshAgent>().Where(a => a.isActiveAndEnabled).ToList())
            {
                if (!a.path || a.isStopped) { a.velocity = Vector3.zero; continue; }
                Vector3 to = Flat(a.dest - a.transform.position); float d = to.magnitude;
                if (d <= Math.Max(a.stoppingDistance, 0.01f)) { a.velocity = Vector3.zero; if (d <= 0.01f) a.path = false; continue; }
                Vector3 step = to / d * Math.Min(d, a.speed * dt);
                a.velocity = step / dt;
                if (!a.updatePosition) continue;
                Vector3 p = a.transform.position + step;
                if (Ground(p, 5, a.transform, out Vector3 g)) p.y = g.y + a.baseOffset;
                a.transform.position = p;
                if (a.updateRotation && step.sqrMagnitude > 1e-8f) a.transform.rotation = Quaternion.LookRotation(step);
            }
        }
    }
}

namespace UnityEngine.VFX
{
    /// <summary>A visual effect that keeps its exposed properties and play state; nothing is drawn.</summary>
    public class VisualEffect : Behaviour
    {
        internal readonly Dictionary<string, object> properties = new Dictionary<string, object>();
        [NonSerialized] bool playing = true;
        public bool isPlaying => playing && enabled;
        public void Play() => playing = true;
        public void Stop() => playing = false;
        public void SetFloat(string n, float v) => properties[n] = v;
        public void SetInt(string n, int v) => properties[n] = v;
        public void SetBool(string n, bool v) => properties[n] = v;
        public void SetVector2(string n, Vector2 v) => properties[n] = v;
        public void SetMatrix4x4(string n, Matrix4x4 v) => properties[n] = v;
        public float GetFloat(string n) => properties.TryGetValue(n, out var v) && v is float f ? f : 0;
        public Vector2 GetVector2(string n) => properties.TryGetValue(n, out var v) && v is Vector2 f ? f : default;
        public Matrix4x4 GetMatrix4x4(string n) => properties.TryGetValue(n, out var v) && v is Matrix4x4 f ? f : default;
    }
}

namespace UnityEngine.XR
{
    /// <summary>XR is off: the namespace is imported by the scripts, nothing in it is used.</summary>
    public static class XRSettings { public static bool enabled => false; }
}

namespace Unity.XR.CoreUtils
{
    using UnityEngine;
    public static class GameObjectUtils
    {
        /// <summary>Fills the list with the direct children of the object.</summary>
        public static void GetChildGameObjects(GameObject go, List<GameObject> children)
        {
            children.Clear();
            foreach (Transform t in go.transform) children.Add(t.gameObject);
        }
    }
}
