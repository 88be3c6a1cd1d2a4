/*
 * Wraps one instantiated brick icon and its child Star marker so the panel can show, hide and
 * highlight it. Dispose destroys the object and nulls each reference, so the item cannot be used
 * afterward.
 */
using System;
using UnityEngine;

namespace Play.Scene.Impl.Battle
{
    public class BrickItem
    {
        private GameObject mStar;

        public BrickItem(GameObject gameObject)
        {
            ResGameObject = gameObject;
            ResTransform = gameObject.transform;
            // The object needs a child named Star, since Find returns null otherwise and reading
            // gameObject would then fail.
            mStar = ResTransform.Find("Star").gameObject;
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

        public void SetActive(bool active)
        {
            ResGameObject.SetActive(active);
        }

        public void SetStarEnable(bool enable)
        {
            mStar.SetActive(enable);
        }

        public void Dispose()
        {
            UnityEngine.Object.Destroy(ResGameObject);
            ResGameObject = null;
            ResTransform = null;
            mStar = null;
        }
    }
}
