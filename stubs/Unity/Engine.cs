// Stand-in of the Unity engine, which is not rebuilt: objects, components, transforms and the
// frame loop, with only the members that the scripts and the host call. The host drives the loop
// through Engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }
        internal bool destroyed;

        // As in Unity, a destroyed object counts as false.
        public static implicit operator bool(Object o) => o is not null && !o.destroyed;

        public static void Destroy(GameObject obj) => Engine.doomed.Add(obj);

        public static void DontDestroyOnLoad(GameObject target) => target.keep = true;
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        bool active = true;
        internal bool keep;
        internal readonly List<Component> components = new();

        public GameObject(string name)
        {
            this.name = name;
            // Every object gets a RectTransform here, unlike Unity, where a plain GameObject has a
            // Transform.
            transform = new RectTransform { gameObject = this, name = name };
            components.Add(transform);
            Engine.objects.Add(this);
        }

        public Transform transform { get; }
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (!transform.parent || transform.parent.gameObject.activeInHierarchy);

        internal IEnumerable<GameObject> Subtree() => transform.children.SelectMany(c => c.gameObject.Subtree()).Prepend(this);

        public void SetActive(bool value)
        {
            if (active == value)
                return;
            // The behaviours told are those on the objects active in the hierarchy while this one is.
            active = true;
            var told = Subtree().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
            active = value;
            foreach (var b in told)
                b.Send(value ? "OnEnable" : "OnDisable");
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this, name = name };
            components.Add(component);
            if (component is MonoBehaviour b)
            {
                // Awake is sent at once even on an inactive object, unlike Unity, which defers
                // Awake until the object first becomes active.
                b.Send("Awake");
                if (activeInHierarchy)
                    b.Send("OnEnable");
            }
            return component;
        }

        public T GetComponent<T>() where T : class => GetComponents<T>().FirstOrDefault();

        public T[] GetComponents<T>() where T : class => components.OfType<T>().ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() where T : class => gameObject.GetComponent<T>();

        public bool CompareTag(string tag) => gameObject.tag == tag;
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        public void StartCoroutine(IEnumerator routine)
        {
            var r = new Engine.Routine { owner = this, steps = routine };
            Engine.routines.Add(r);
            Engine.Resume(r);
        }

        public void StopAllCoroutines() => Engine.routines.RemoveAll(r => r.owner == this);

        public void Invoke(string methodName, float time) => Engine.invokes.Add((this, methodName, Time.time + time));

        // Unity calls the lifecycle methods by name; an exception is printed and the loop goes on.
        internal void Send(string method)
        {
            try
            {
                GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)?.Invoke(this, null);
            }
            catch (TargetInvocationException e)
            {
                Engine.Report(e.InnerException);
            }
        }
    }

    public class Transform : Component
    {
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1, 1, 1);
        internal readonly List<Transform> children = new();

        public Transform parent { get; private set; }
        public int childCount => children.Count;

        public Vector3 position
        {
            // Parent scale is left out of the world position here, while Unity's includes it.
            get => parent ? parent.position + parent.rotation * localPosition : localPosition;
            set => localPosition = parent ? Quaternion.Inverse(parent.rotation) * (value - parent.position) : value;
        }

        public Quaternion rotation
        {
            get => parent ? parent.rotation * localRotation : localRotation;
            set => localRotation = parent ? Quaternion.Inverse(parent.rotation) * value : value;
        }

        public Vector3 forward => rotation * Vector3.forward;

        // Keeps the local position, rotation and scale.
        public void SetParent(Transform p)
        {
            // Unity's SetParent with one argument keeps the world position instead.
            parent?.children.Remove(this);
            parent = p;
            p?.children.Add(this);
        }

        public Transform GetChild(int index) => children[index];

        public void LookAt(Transform target) => rotation = Quaternion.LookRotation(target.position - position);
    }

    public class RectTransform : Transform { }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public static class Time
    {
        public static float time, deltaTime, timeScale = 1;
    }

    /// <summary>The frame loop that Unity runs, driven by the host.</summary>
    public static class Engine
    {
        const float FrameTime = 1f / 60;
        public static readonly List<GameObject> objects = new();
        internal static readonly List<GameObject> doomed = new();
        internal static readonly List<Routine> routines = new();
        internal static readonly List<(MonoBehaviour owner, string method, float at)> invokes = new();
        internal static readonly List<Func<bool>> tweens = new();
        internal static readonly List<AsyncOperation> loads = new();
        static int frameCount;

        internal class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator steps;
            public Func<bool> ready;
        }

        /// <summary>Forgets every object and pending call, and sets the clock back: a new run.</summary>
        public static void Reset()
        {
            foreach (var list in new IList[] { objects, doomed, routines, invokes, tweens, loads })
                list.Clear();
            Time.time = 0;
            Time.timeScale = 1;
        }

        public static void Run(float seconds)
        {
            for (int i = 0; i < Math.Round(seconds / FrameTime); i++)
                Frame();
        }

        public static void Frame()
        {
            frameCount++;
            // Each frame is exactly 1/60 s of game time times timeScale, unlike Unity's measured
            // frame time.
            Time.deltaTime = FrameTime * Time.timeScale;
            Time.time += Time.deltaTime;
            foreach (var load in loads.ToList())
                load.Step();
            var live = objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
            foreach (var b in live.Where(b => !b.started))
            {
                b.started = true;
                b.Send("Start");
            }
            foreach (var b in live.Where(b => b && b.gameObject.activeInHierarchy))
                b.Send("Update");
            // A coroutine ends with its owner's object being destroyed or deactivated.
            routines.RemoveAll(r => !r.owner || !r.owner.gameObject.activeInHierarchy);
            foreach (var r in routines.ToList())
                if (routines.Contains(r) && r.ready())
                    Resume(r);
            foreach (var call in invokes.Where(c => Time.time >= c.at).ToList())
            {
                invokes.Remove(call);
                if (call.owner)
                    call.owner.Send(call.method);
            }
            tweens.RemoveAll(step => step());
            Cleanup();
        }

        internal static void Resume(Routine r)
        {
            bool more;
            try
            {
                more = r.steps.MoveNext();
            }
            catch (Exception e)
            {
                Report(e);
                more = false;
            }
            if (!more)
            {
                routines.Remove(r);
                return;
            }
            var frame = frameCount;
            var until = Time.time + (r.steps.Current as WaitForSeconds)?.seconds;
            r.ready = r.steps.Current is AsyncOperation op ? () => op.isDone
                : until != null ? () => Time.time >= until - 1e-4f
                : () => frameCount > frame;
        }

        /// <summary>Calls step with the share of the time gone by, from 0 to 1, each frame until it reaches 1.</summary>
        internal static void Tween(float duration, Action<float> step)
        {
            var start = Time.time;
            tweens.Add(() =>
            {
                var done = Math.Min(1, (Time.time - start) / duration);
                step(done);
                return done >= 1;
            });
        }

        internal static void Cleanup()
        {
            foreach (var gameObject in doomed)
            {
                foreach (var o in gameObject.Subtree().SelectMany(o => o.components.Append<Object>(o)))
                    o.destroyed = true;
                gameObject.transform.SetParent(null);
            }
            objects.RemoveAll(o => o.destroyed);
            doomed.Clear();
        }

        internal static void Report(Exception e) => Console.WriteLine($"{e.GetType().Name}: {e.Message}");
    }
}
