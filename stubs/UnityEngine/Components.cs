// Stand-in for the Unity engine's components (UnityEngine), a host this machine lacks: nothing is
// rendered or heard; the speaker and the animator print what they play.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Material : Object
    {
        private Color mColor;

        public Material()
        {
        }

        public Material(Material source)
        {
            mColor = source.mColor;
        }

        public void SetColor(string name, Color value)
        {
            mColor = value;
        }
    }

    public class MeshRenderer : Component
    {
        public Material sharedMaterial = new Material();
    }

    /// <summary>
    /// A box of size 1 on each axis, centred on its object.
    /// </summary>
    public class BoxCollider : Component
    {
    }

    public class Animator : Component
    {
        private static Dictionary<int, string> STATES = new Dictionary<int, string>();

        public static int StringToHash(string name)
        {
            int hash = name.GetHashCode();
            STATES[hash] = name;
            return hash;
        }

        public void CrossFade(int stateHash, float normalizedTransitionDuration)
        {
            Console.WriteLine("animation: " + STATES[stateHash]);
        }
    }

    /// <summary>
    /// An orthographic camera looking straight down (-y): screen x is world x, screen y is world z.
    /// </summary>
    public class Camera : Component
    {
        public float orthographicSize;

        /// <summary>
        /// The first camera among the active objects of the scene.
        /// </summary>
        public static Camera main
        {
            get { return FindObjectsOfType<Camera>().FirstOrDefault(); }
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            float unit = 2 * orthographicSize / Screen.height;
            Vector3 offset = new Vector3((position.x - Screen.width * 0.5f) * unit, 0, (position.y - Screen.height * 0.5f) * unit);
            return new Ray(transform.position + offset, new Vector3(0, -1, 0));
        }
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Component
    {
        public AudioClip clip;
        public bool loop;
        private bool mPlaying;

        /// <summary>
        /// Blank clips have no length, so only a looping play is still playing after Play.
        /// </summary>
        public bool isPlaying
        {
            get { return mPlaying && loop; }
        }

        public void Play()
        {
            mPlaying = true;
            Console.WriteLine("sound: " + clip.name + (loop ? " (loop)" : ""));
        }

        public void Stop()
        {
            if (isPlaying)
            {
                Console.WriteLine("sound stop: " + clip.name);
            }
            mPlaying = false;
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text;
        public Color color = new Color(1, 1, 1, 1);
    }
}
