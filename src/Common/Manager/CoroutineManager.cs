using UnityEngine;

namespace Common.Manager
{
    /// <summary>
    /// Runs coroutines for classes that are not behaviours; it is made on first use.
    /// </summary>
    public class CoroutineManager : MonoBehaviour
    {
        public static CoroutineManager Instance
        {
            get;
        } = new GameObject("CoroutineManager").AddComponent<CoroutineManager>();
    }
}
