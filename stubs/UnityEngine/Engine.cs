// Stand-in for the Unity engine's player loop and services (UnityEngine), a host this machine
// lacks: behaviours, coroutines, input, time, physics and resources. Host is the host's part only.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Component
    {
        private static List<IEnumerator> ROUTINES = new List<IEnumerator>();

        internal bool mStarted;

        /// <summary>
        /// Runs the routine at once up to its first yield; the frames resume it.
        /// </summary>
        public void StartCoroutine(IEnumerator routine)
        {
            IEnumerator running = Run(routine);
            if (running.MoveNext())
            {
                ROUTINES.Add(running);
            }
        }

        internal static void ResumeCoroutines()
        {
            foreach (IEnumerator running in ROUTINES.ToArray())
            {
                if (!running.MoveNext())
                {
                    ROUTINES.Remove(running);
                }
            }
        }

        private static IEnumerator Run(IEnumerator routine)
        {
            while (routine.MoveNext())
            {
                WaitForSeconds wait = routine.Current as WaitForSeconds;
                float left = wait == null ? 0 : wait.seconds;
                do
                {
                    yield return null;
                    left -= Time.deltaTime;
                }
                while (left > 0);
            }
        }

        /// <summary>
        /// Calls the behaviour's own Start, Update or OnDestroy, where it has one.
        /// </summary>
        internal void Call(string method)
        {
            MethodInfo info = GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (info != null)
            {
                info.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
            }
        }
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public static class Time
    {
        public static float deltaTime
        {
            get;
            internal set;
        }
    }

    /// <summary>
    /// The mouse has one button, 0.
    /// </summary>
    public static class Input
    {
        internal static bool HELD;
        private static bool WAS_HELD;

        public static Vector3 mousePosition
        {
            get;
            internal set;
        }

        public static Vector2 mouseScrollDelta
        {
            get;
            internal set;
        }

        public static bool GetMouseButton(int button)
        {
            return HELD;
        }

        public static bool GetMouseButtonDown(int button)
        {
            return HELD && !WAS_HELD;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return !HELD && WAS_HELD;
        }

        internal static void EndFrame()
        {
            WAS_HELD = HELD;
            mouseScrollDelta = new Vector2(0, 0);
        }
    }

    public static class Screen
    {
        public static int width
        {
            get;
            private set;
        }

        public static int height
        {
            get;
            private set;
        }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public static class SystemInfo
    {
        public static string deviceModel
        {
            get { return Environment.MachineName; }
        }
    }

    public static class Random
    {
        private static System.Random RANDOM = new System.Random();

        public static int Range(int minInclusive, int maxExclusive)
        {
            return RANDOM.Next(minInclusive, maxExclusive);
        }
    }

    public static class Physics
    {
        /// <summary>
        /// The nearest hit, in front of the ray's origin, on the boxes of the active BoxColliders,
        /// with the normal of the face it enters.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            float nearest = float.MaxValue;
            float[] direction = { ray.direction.x, ray.direction.y, ray.direction.z };
            foreach (BoxCollider collider in Object.FindObjectsOfType<BoxCollider>())
            {
                Vector3 local = ray.origin - collider.transform.position;
                float[] origin = { local.x, local.y, local.z };
                float enter = float.MinValue;
                float exit = float.MaxValue;
                int axis = 0;
                for (int i = 0; i < 3; i++)
                {
                    if (direction[i] == 0)
                    {
                        if (Math.Abs(origin[i]) > 0.5f)
                        {
                            exit = float.NegativeInfinity;
                        }
                        continue;
                    }
                    float low = (-0.5f - origin[i]) / direction[i];
                    float high = (0.5f - origin[i]) / direction[i];
                    float near = Math.Min(low, high);
                    float far = Math.Max(low, high);
                    if (near > enter)
                    {
                        enter = near;
                        axis = i;
                    }
                    exit = Math.Min(exit, far);
                }
                if (enter > exit || enter < 0 || enter >= nearest)
                {
                    continue;
                }
                nearest = enter;
                float[] normal = new float[3];
                normal[axis] = -Math.Sign(direction[axis]);
                hitInfo.point = ray.origin + ray.direction * enter;
                hitInfo.normal = new Vector3(normal[0], normal[1], normal[2]);
            }
            return nearest < float.MaxValue;
        }
    }

    /// <summary>
    /// Loads the placeholders copied next to the build from Resources/: a .prefab holds one line an
    /// object (its path below the root, "." for the root, then its components' names); any other
    /// file is a blank asset of the asked type. A missing path loads null.
    /// </summary>
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            string folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
            string file = Directory.Exists(folder) ? Directory.GetFiles(folder, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
            if (file == null)
            {
                return null;
            }
            if (!file.EndsWith(".prefab"))
            {
                T asset = (T)Activator.CreateInstance(typeof(T));
                asset.name = path;
                return asset;
            }
            GameObject root = null;
            foreach (string line in File.ReadAllLines(file))
            {
                string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                int slash = words[0].LastIndexOf('/');
                GameObject gameObject = new GameObject(root == null ? Path.GetFileName(path) : words[0].Substring(slash + 1), false);
                foreach (string component in words.Skip(1))
                {
                    gameObject.AddComponent(typeof(Object).Assembly.GetTypes().First(type => type.Name == component));
                }
                if (root == null)
                {
                    root = gameObject;
                }
                else
                {
                    gameObject.transform.SetParent(slash < 0 ? root.transform : root.transform.Find(words[0].Substring(0, slash)), false);
                }
            }
            return root as T;
        }
    }

    /// <summary>
    /// The host's part only (the example and the tests): runs frames and moves the mouse.
    /// </summary>
    public static class Host
    {
        /// <summary>
        /// Start before a behaviour's first Update, Update on the active behaviours, then the
        /// coroutines and the tweens.
        /// </summary>
        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            foreach (MonoBehaviour behaviour in Object.FindObjectsOfType<MonoBehaviour>())
            {
                if (!behaviour.mStarted)
                {
                    behaviour.mStarted = true;
                    behaviour.Call("Start");
                }
                behaviour.Call("Update");
            }
            MonoBehaviour.ResumeCoroutines();
            DG.Tweening.DOTween.Update(deltaTime);
            Input.EndFrame();
        }

        public static void SetMouse(Vector3 position, bool held)
        {
            Input.mousePosition = position;
            Input.HELD = held;
        }

        public static void SetWheel(float delta)
        {
            Input.mouseScrollDelta = new Vector2(0, delta);
        }
    }
}
