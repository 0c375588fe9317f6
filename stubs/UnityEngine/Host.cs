// Stands in for Unity's engine (UnityEngine): time, input, coroutine waits, and the host side of
// the player loop (scene load, Awake and Start, fixed-step frames, trigger contacts) that the start
// program drives. Not the real engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Time
    {
        private static readonly Stopwatch clock = Stopwatch.StartNew();

        public static float fixedDeltaTime => 0.02f;

        /// <summary>
        /// Every frame is one fixed step, so this is fixedDeltaTime in each phase.
        /// </summary>
        public static float deltaTime => fixedDeltaTime;

        public static float time { get; internal set; }

        public static float realtimeSinceStartup => (float)clock.Elapsed.TotalSeconds;
    }

    public static class Input
    {
        private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static Vector3 mousePosition;

        public static float GetAxisRaw(string axisName) => axes.TryGetValue(axisName, out var v) ? v : 0f;

        /// <summary>
        /// Host side: what the keys of an axis give until set again.
        /// </summary>
        public static void SetAxisRaw(string axisName, float value) => axes[axisName] = value;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public class WaitForSeconds
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds)
        {
            Seconds = seconds;
        }
    }

    public class WaitForEndOfFrame
    {
    }

    /// <summary>
    /// The player loop as Unity runs it, for the start program: a scene's objects, Awake and Start,
    /// then fixed 0.02 s frames. Lifecycle methods are found by name, as Unity does.
    /// </summary>
    public static class Host
    {
        internal static readonly List<Component> Components = new List<Component>();
        private static readonly List<Routine> routines = new List<Routine>();
        private static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
        private static int frame;

        public static string ActiveScene { get; private set; }

        /// <summary>
        /// Set by SceneManager.LoadScene; the host loads it after the frame.
        /// </summary>
        public static string SceneToLoad { get; internal set; }

        internal class Routine
        {
            public IEnumerator Body;
            public float ResumeAt;
            public int Frame;
        }

        /// <summary>
        /// Drops the old scene, lets build create the new one's objects and fields, then runs
        /// Awake on every component in creation order, then Start.
        /// </summary>
        public static void Load(string sceneName, Action build)
        {
            Components.Clear();
            routines.Clear();
            touching.Clear();
            ActiveScene = sceneName;
            SceneToLoad = null;
            build();
            var created = Components.ToArray();
            Send(created, "Awake");
            Send(created, "Start");
        }

        public static void Frame()
        {
            Send(Components.ToArray(), "FixedUpdate");
            Touch();
            Send(Components.ToArray(), "Update");
            Resume(false);
            Send(Components.ToArray(), "LateUpdate");
            Resume(true);
            Time.time += Time.fixedDeltaTime;
            frame++;
        }

        internal static void Run(Routine r)
        {
            if (!r.Body.MoveNext())
                return;
            r.ResumeAt = Time.time + (r.Body.Current is WaitForSeconds w ? w.Seconds : 0);
            r.Frame = frame;
            routines.Add(r);
        }

        private static void Resume(bool endOfFrame)
        {
            foreach (var r in routines.ToArray())
            {
                bool waitsForEnd = r.Body.Current is WaitForEndOfFrame;
                if (waitsForEnd == endOfFrame && (endOfFrame || (r.Frame < frame && r.ResumeAt <= Time.time)))
                {
                    routines.Remove(r);
                    Run(r);
                }
            }
        }

        /// <summary>
        /// OnTriggerEnter2D for every pair of enabled colliders that overlap now and did not
        /// overlap the step before.
        /// </summary>
        private static void Touch()
        {
            var colliders = Components.OfType<Collider2D>().Where(c => c.enabled).ToArray();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Length; i++)
            {
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    Bounds a = colliders[i].bounds, b = colliders[j].bounds;
                    if (a.min.x < b.max.x && b.min.x < a.max.x && a.min.y < b.max.y && b.min.y < a.max.y)
                        now.Add((colliders[i], colliders[j]));
                }
            }
            foreach (var (a, b) in now.Where(p => !touching.Contains(p)).ToArray())
            {
                Send(a.gameObject.Components.ToArray(), "OnTriggerEnter2D", b);
                Send(b.gameObject.Components.ToArray(), "OnTriggerEnter2D", a);
            }
            touching = now;
        }

        private static void Send(Component[] components, string message, params object[] args)
        {
            bool always = message == "Awake" || message == "OnTriggerEnter2D";
            foreach (var c in components)
            {
                if (!(c is MonoBehaviour m) || (!always && !m.enabled))
                    continue;
                var method = c.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (method != null && method.GetParameters().Length == args.Length)
                    method.Invoke(c, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
        }
    }
}
