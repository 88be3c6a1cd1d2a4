using UnityEngine;

namespace UI
{
    /// <summary>
    /// A view made from its prefab; Init runs once the prefab is instantiated.
    /// </summary>
    public class UIBase
    {
        public UIBase(string path)
        {
            ResGameObject = Object.Instantiate(Resources.Load<GameObject>(path));
            ResTransform = ResGameObject.transform;
            Init();
        }

        public GameObject ResGameObject
        {
            get;
            private set;
        }

        public Transform ResTransform
        {
            get;
            private set;
        }

        protected virtual void Init()
        {
        }

        public virtual void Dispose()
        {
            Object.Destroy(ResGameObject);
        }
    }
}
