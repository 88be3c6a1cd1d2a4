// Stand-in for the Unity engine's scene objects (UnityEngine), a host this machine lacks: a
// hierarchy of GameObjects and their components. A world position is the parent's plus the local
// one; rotation is kept but not applied, and scale is not modelled.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        public static GameObject Instantiate(GameObject original)
        {
            GameObject copy = original.Copy(null);
            copy.name += "(Clone)";
            return copy;
        }

        /// <summary>
        /// This stub destroys at once, calling OnDestroy and unparenting on the spot, unlike Unity,
        /// which defers destruction to the end of the frame; a component passed in stays attached,
        /// where Unity would remove it.
        /// </summary>
        public static void Destroy(Object original)
        {
            // Only a scene object has anything to undo here.
            if (!(original is GameObject gameObject))
            {
                return;
            }
            foreach (MonoBehaviour behaviour in gameObject.Components<MonoBehaviour>())
            {
                behaviour.Call("OnDestroy");
            }
            foreach (Transform child in gameObject.transform.children.ToArray())
            {
                Destroy(child.gameObject);
            }
            gameObject.transform.SetParent(null, false);
            GameObject.SCENE.Remove(gameObject);
        }

        /// <summary>
        /// The components of this type on the active objects of the scene, in the order made.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return GameObject.SCENE.Where(o => o.activeInHierarchy).SelectMany(o => o.Components<T>()).ToArray();
        }
    }

    public class GameObject : Object
    {
        internal static List<GameObject> SCENE = new List<GameObject>();

        private List<Component> mComponents = new List<Component>();
        private bool mActive = true;

        public GameObject(string name)
            : this(name, true)
        {
        }

        /// <summary>
        /// Loaded assets are made outside the scene.
        /// </summary>
        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            AddComponent(typeof(Transform));
            if (inScene)
            {
                SCENE.Add(this);
            }
        }

        public Transform transform
        {
            get { return (Transform)mComponents[0]; }
        }

        public bool activeInHierarchy
        {
            get { return mActive && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            mActive = value;
        }

        public T GetComponent<T>() where T : Component
        {
            return Components<T>().FirstOrDefault();
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            Component component = (Component)Activator.CreateInstance(type);
            Attach(component);
            return component;
        }

        internal IEnumerable<T> Components<T>()
        {
            return mComponents.OfType<T>();
        }

        internal GameObject Copy(Transform parent)
        {
            GameObject copy = new GameObject(name);
            copy.mActive = mActive;
            copy.mComponents.Clear();
            foreach (Component component in mComponents)
            {
                copy.Attach(component.Clone());
            }
            copy.transform.SetParent(parent, false);
            foreach (Transform child in transform.children)
            {
                child.gameObject.Copy(copy.transform);
            }
            return copy;
        }

        private void Attach(Component component)
        {
            component.gameObject = this;
            // The transform is always the first component; a RectTransform takes its place.
            if (component is Transform && mComponents.Count > 0)
            {
                mComponents[0] = component;
            }
            else
            {
                mComponents.Add(component);
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject
        {
            get;
            internal set;
        }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public T GetComponent<T>() where T : Component
        {
            return gameObject.GetComponent<T>();
        }

        /// <summary>
        /// Only a shallow copy is made, so fields that refer to other objects of the copied
        /// hierarchy still point at the originals, unlike Unity's Instantiate, which redirects such
        /// references to the copies.
        /// </summary>
        internal virtual Component Clone()
        {
            return (Component)MemberwiseClone();
        }
    }

    public class Transform : Component
    {
        internal Transform parent;
        internal List<Transform> children = new List<Transform>();

        public Vector3 localPosition;
        public Quaternion rotation;

        public Vector3 position
        {
            get { return parent == null ? localPosition : parent.position + localPosition; }
            set { localPosition = parent == null ? value : value - parent.position; }
        }

        /// <summary>
        /// A child by its path of names below this transform, such as "Top/TxtLevel"; null when none.
        /// </summary>
        public Transform Find(string path)
        {
            Transform found = this;
            foreach (string name in path.Split('/'))
            {
                found = found.children.Find(child => child.gameObject.name == name);
                if (found == null)
                {
                    return null;
                }
            }
            return found;
        }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            Vector3 world = position;
            if (this.parent != null)
            {
                this.parent.children.Remove(this);
            }
            this.parent = parent;
            if (parent != null)
            {
                parent.children.Add(this);
            }
            if (worldPositionStays)
            {
                position = world;
            }
        }

        internal override Component Clone()
        {
            Transform copy = (Transform)base.Clone();
            copy.parent = null;
            copy.children = new List<Transform>();
            return copy;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchorMin;
        public Vector2 anchorMax;
    }
}
