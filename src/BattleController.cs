using Common.Event;

namespace Play.Scene.Impl.Battle
{
    /// <summary>
    /// A part of the battle, joined to the scene, its model and its event dispatcher.
    /// </summary>
    public class BattleController
    {
        protected BattleScene battleScene;
        protected BattleModel model;
        protected EventDispatcher eventDispatcher;

        public BattleController(BattleScene battleScene, BattleModel model, EventDispatcher eventDispatcher)
        {
            this.battleScene = battleScene;
            this.model = model;
            this.eventDispatcher = eventDispatcher;
        }

        public virtual void OnJoinScene()
        {
        }

        public virtual void OnLeaveScene()
        {
        }

        public virtual void Update(float time)
        {
        }
    }
}
