/*
 * Shows pooled effect objects. Create takes an object from the pool for its resource path, making
 * that pool on the first request, and Release returns it there. ShowEffect places one effect and
 * releases it one second later through a coroutine run by CoroutineManager.
 */
using Common.Manager;
using Common.Pool;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Play.Effect
{
    /// <summary>
    /// An effect object handed out by a pool kept for each resource path.
    /// </summary>
    public class EffectPlayer
    {
        /// <summary>
        /// Static, so the pools and their inactive objects outlast any single effect; there is one
        /// pool per path for the rest of the run.
        /// </summary>
        private static Dictionary<string, Pool<GameObject>> POOLS = new Dictionary<string, Pool<GameObject>>();

        private Pool<GameObject> mPool;

        public Transform ResTransform
        {
            get;
            private set;
        }

        public static EffectPlayer Create(string path)
        {
            Pool<GameObject> pool;
            if (!POOLS.TryGetValue(path, out pool))
            {
                // The prefab is loaded only on the first request for a path; later creates copy it
                // or reuse a released object.
                pool = new Pool<GameObject>(new GameObjectCreator(Resources.Load<GameObject>(path)));
                POOLS.Add(path, pool);
            }
            EffectPlayer effect = new EffectPlayer();
            effect.mPool = pool;
            effect.ResTransform = pool.Create().transform;
            return effect;
        }

        public static void Release(EffectPlayer effect)
        {
            effect.mPool.Release(effect.ResTransform.gameObject);
        }

        /// <summary>
        /// A one-shot effect, released after 1 s.
        /// </summary>
        public static void ShowEffect(string path, Vector3 position)
        {
            EffectPlayer effect = Create(path);
            effect.ResTransform.position = position;
            CoroutineManager.Instance.StartCoroutine(ReleaseLater(effect));
        }

        private static IEnumerator ReleaseLater(EffectPlayer effect)
        {
            yield return new WaitForSeconds(1);
            Release(effect);
        }
    }
}
