using Common.Touch;
using Play.Scene.Impl.Battle;
using UnityEngine;

namespace Play
{
    /// <summary>
    /// The start: enters the battle, drives it every frame and leaves it when destroyed.
    /// </summary>
    public class GameMain : MonoBehaviour
    {
        public BattleScene Scene
        {
            get;
            private set;
        }

        private void Start()
        {
            Scene = new BattleScene();
            Scene.Enter();
        }

        private void Update()
        {
            TouchManager.Instance.Update();
            Scene.Update(Time.deltaTime);
        }

        private void OnDestroy()
        {
            Scene.Leave();
        }
    }
}
