// Stand-in of Unity's services that the scripts call: saved preferences, logging, the application,
// audio volume, physics raycasts, the animator, the navigation agent and scene loading.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Num = System.Numerics;

namespace UnityEngine
{
    /// <summary>Kept in a text file of key=value lines: PLAYERPREFS_FILE, else playerprefs.txt.</summary>
    public static class PlayerPrefs
    {
        /// <summary>
        /// Each call reads or rewrites the file at once, whereas Unity keeps preferences in memory
        /// and writes them on Save or quit.
        /// </summary>
        static string Location => Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? "playerprefs.txt";

        static Dictionary<string, int> Read() => File.Exists(Location)
            ? File.ReadAllLines(Location).Select(line => line.Split('=')).ToDictionary(kv => kv[0], kv => int.Parse(kv[1]))
            : new Dictionary<string, int>();

        public static int GetInt(string key) => Read().GetValueOrDefault(key);

        public static bool HasKey(string key) => Read().ContainsKey(key);

        public static void SetInt(string key, int value)
        {
            var values = Read();
            values[key] = value;
            File.WriteAllLines(Location, values.Select(kv => kv.Key + "=" + kv.Value));
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        /// <summary>
        /// Draws nothing; in Unity it draws the line in the Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }

    public static class Application
    {
        public static string identifier = "com.example.shooter";
        public static Action quitting;

        public static void OpenURL(string url) => Console.WriteLine("Application.OpenURL " + url);

        public static void Quit()
        {
            Console.WriteLine("Application.Quit");
            quitting?.Invoke();
        }
    }

    public static class AudioListener
    {
        public static float volume = 1;
    }

    public class Collider : Component { }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
    }

    public struct RaycastHit
    {
        public Collider collider;
        public float distance;

        public Transform transform => collider.transform;
    }

    public static class Physics
    {
        /// <summary>The nearest sphere collider of an active object along the ray; one that holds the origin is passed over.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            var d = direction.normalized;
            foreach (var sphere in Engine.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<SphereCollider>()))
            {
                var toOrigin = (origin - sphere.transform.position).V;
                float along = Num.Vector3.Dot(toOrigin, d.V), outside = toOrigin.LengthSquared() - sphere.radius * sphere.radius;
                float distance = -along - MathF.Sqrt(along * along - outside);
                if (outside < 0 || !(distance >= 0) || distance > maxDistance || hitInfo.collider && distance >= hitInfo.distance)
                    continue;
                hitInfo = new RaycastHit { collider = sphere, distance = distance };
            }
            return hitInfo.collider;
        }
    }

    /// <summary>Remembers its parameters; a trigger counts how often it was set.</summary>
    public class Animator : Component
    {
        public readonly Dictionary<string, int> parameters = new Dictionary<string, int>();

        public void SetInteger(string name, int value) => parameters[name] = value;

        public void SetTrigger(string name) => parameters[name] = parameters.GetValueOrDefault(name) + 1;
    }

    public class AsyncOperation
    {
        public float progress;
        public bool isDone;
        internal string scene;

        // Progress rises over three frames to 0.9; on the next the old scene goes and the new one is built.
        internal void Step()
        {
            if (progress < 0.9f)
            {
                progress = Math.Min(0.9f, progress + 0.3f);
                return;
            }
            Engine.doomed.AddRange(Engine.objects.Where(g => !g.transform.parent && !g.keep));
            Engine.Cleanup();
            Engine.loads.Remove(this);
            Console.WriteLine("Loaded scene " + scene);
            SceneManagement.SceneManager.sceneLoaded?.Invoke(scene);
            progress = 1;
            isDone = true;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Tells the host which scene to build.</summary>
        public static Action<string> sceneLoaded;

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var operation = new AsyncOperation { scene = sceneName };
            Engine.loads.Add(operation);
            return operation;
        }
    }
}

namespace UnityEngine.AI
{
    /// <summary>Walks its transform straight toward the destination on the ground plane, turned the way it goes.</summary>
    public class NavMeshAgent : MonoBehaviour
    {
        public float speed = 3.5f;
        public float stoppingDistance;
        public bool isStopped;
        bool hasPath;
        Vector3 target;

        public Vector3 destination
        {
            get => target;
            set
            {
                target = value;
                hasPath = true;
            }
        }

        public bool SetDestination(Vector3 target)
        {
            destination = target;
            return true;
        }

        Vector3 ToTarget => hasPath ? new Vector3(target.x - transform.position.x, 0, target.z - transform.position.z) : Vector3.zero;

        public float remainingDistance => ToTarget.magnitude;

        /// <summary>
        /// Moves straight at constant speed, with no acceleration, turning rate or way around
        /// obstacles, unlike Unity's agent, which follows paths on the baked navigation mesh.
        /// </summary>
        void Update()
        {
            var step = speed * Time.deltaTime;
            if (isStopped || ToTarget.magnitude == 0)
                return;
            transform.rotation = Quaternion.LookRotation(ToTarget);
            transform.position += ToTarget.magnitude <= step ? ToTarget : ToTarget.normalized * step;
        }
    }
}
