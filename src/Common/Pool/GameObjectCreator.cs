/*
 * Pool items are made by copying one prefab, and handing out or releasing them activates or
 * deactivates the object instead of destroying it.
 */
using UnityEngine;

namespace Common.Pool
{
    public class GameObjectCreator : ICreator<GameObject>
    {
        private GameObject mPrefab;

        public GameObjectCreator(GameObject prefab)
        {
            mPrefab = prefab;
        }

        public GameObject Create()
        {
            return Object.Instantiate(mPrefab);
        }

        public void SetActive(GameObject item, bool active)
        {
            item.SetActive(active);
        }
    }
}
