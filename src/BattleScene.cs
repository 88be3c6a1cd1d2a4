/*
 * Runs the battle between Enter and Leave. Enter subscribes to the shared dispatcher, the model
 * and touch ends, lets each controller join and starts a round. Leave lets the controllers leave,
 * disposes the panel and removes the same listeners. A round is Model.Reset, then pre_start, which
 * refreshes the panel from the model, then start, which shows it. A finish event closes the panel,
 * and the next touch end starts another round.
 */
using Common.Event;
using Common.Touch;
using UnityEngine;

namespace Play.Scene.Impl.Battle
{
    /// <summary>
    /// The battle: the board's geometry, the model, the side panel and both controllers. It runs
    /// rounds until it is left; after a round ends, the next tap begins another.
    /// </summary>
    public class BattleScene
    {
        /// <summary>
        /// This dispatcher is shared with both controllers, so the string events pre_start, start,
        /// finish and click_fail pass between them and the scene.
        /// </summary>
        private EventDispatcher mEventDispatcher = new EventDispatcher();
        private BattlePanel mPanel;
        private BattleController[] mControllers;
        private bool mIsFinished;

        public BattleScene()
        {
            Model = new BattleModel();
            mPanel = new BattlePanel();
            mControllers = new BattleController[]
            {
                new BattleSceneController(this, Model, mEventDispatcher),
                new BattlePlayerController(this, Model, mEventDispatcher)
            };
        }

        public BattleModel Model
        {
            get;
            private set;
        }

        public Transform Player
        {
            get;
            set;
        }

        /// <summary>
        /// While true, taps do not move the character.
        /// </summary>
        public bool IsLock
        {
            get;
            set;
        }

        public Vector3 ItemSize
        {
            get;
        } = new Vector3(1, 1, 1);

        public void Enter()
        {
            mEventDispatcher.AddEventListener("pre_start", OnPreStart);
            mEventDispatcher.AddEventListener("start", OnStart);
            mEventDispatcher.AddEventListener("finish", OnFinish);
            mEventDispatcher.AddEventListener("click_fail", OnClickFail);
            Model.AddEventListener(BattleModelEvent.ShapeUpdate, OnShapeUpdate);
            Model.AddEventListener(BattleModelEvent.TargetPositionUpdate, OnTargetPositionUpdate);
            TouchManager.Instance.AddEventListener(TouchEvent.TouchEnd, OnTouchEnd);
            // Controllers join before StartRound, so any listener they add for pre_start or start
            // already hears the first round.
            for (int i = 0; i < mControllers.Length; i++)
            {
                mControllers[i].OnJoinScene();
            }
            StartRound();
        }

        public void Leave()
        {
            for (int i = 0; i < mControllers.Length; i++)
            {
                mControllers[i].OnLeaveScene();
            }
            mPanel.Dispose();
            mEventDispatcher.RemoveEventListener("pre_start", OnPreStart);
            mEventDispatcher.RemoveEventListener("start", OnStart);
            mEventDispatcher.RemoveEventListener("finish", OnFinish);
            mEventDispatcher.RemoveEventListener("click_fail", OnClickFail);
            Model.RemoveEventListener(BattleModelEvent.ShapeUpdate, OnShapeUpdate);
            Model.RemoveEventListener(BattleModelEvent.TargetPositionUpdate, OnTargetPositionUpdate);
            TouchManager.Instance.RemoveEventListener(TouchEvent.TouchEnd, OnTouchEnd);
        }

        public void Update(float time)
        {
            for (int i = 0; i < mControllers.Length; i++)
            {
                mControllers[i].Update(time);
            }
        }

        /// <summary>
        /// The board is centred on the origin, columns along x and rows along z.
        /// </summary>
        public Vector3 GetBottom(int position)
        {
            int row, column;
            Model.GetRowAndColumnIndex(position, out row, out column);
            // Example on the 5 × 5 board with unit items: position 13 is row 2, column 3, giving x
            // = (3 − 2) × 1 = 1 and z = (2 − 2) × 1 = 0, so tile centres run from −2 to 2 on each
            // axis.
            return new Vector3((column - (Model.Column - 1) * 0.5f) * ItemSize.x, 0, (row - (Model.Row - 1) * 0.5f) * ItemSize.z);
        }

        public Vector3 GetTop(int position)
        {
            // GetBottom is raised by one ItemSize.y per level, so a tile of height 3 has its top
            // at y = 3.
            return GetBottom(position) + Vector3.up * ItemSize.y * Model.Grid[position];
        }

        /// <summary>
        /// The tile whose square holds the point's x and z; -1 off the board.
        /// </summary>
        public int GetGridPosition(Vector3 point)
        {
            // Adding half the board's size moves the origin to the board's corner, so x from −2.5
            // up to but not including −1.5 gives column 0. For example, x = 1.2 gives floor(1.2 +
            // 2.5) = 3.
            int column = (int)System.Math.Floor(point.x / ItemSize.x + Model.Column * 0.5f);
            int row = (int)System.Math.Floor(point.z / ItemSize.z + Model.Row * 0.5f);
            // Floor keeps values below the edge negative, so a point just off the low edge gives
            // −1 rather than 0 and is rejected here.
            if (row < 0 || row >= Model.Row || column < 0 || column >= Model.Column)
            {
                return -1;
            }
            return Model.GetPosition(row, column);
        }

        private void StartRound()
        {
            // Cleared before Reset and the dispatches, so a touch end during the new round does
            // not start yet another one.
            mIsFinished = false;
            Model.Reset();
            mEventDispatcher.Dispatch("pre_start", null);
            mEventDispatcher.Dispatch("start", null);
        }

        private void OnPreStart(IEvent evt)
        {
            mPanel.RefreshShape(Model.Shape);
            mPanel.UpdateLevel(Model.Grid[Model.TargetPosition]);
        }

        private void OnStart(IEvent evt)
        {
            mPanel.Show();
        }

        private void OnFinish(IEvent evt)
        {
            mIsFinished = true;
            mPanel.Close();
        }

        private void OnClickFail(IEvent evt)
        {
            mPanel.ShowErrorTips();
        }

        private void OnShapeUpdate(IEvent evt)
        {
            mPanel.RefreshShape(Model.Shape);
        }

        private void OnTargetPositionUpdate(IEvent evt)
        {
            mPanel.UpdateLevel(Model.Grid[Model.TargetPosition]);
        }

        private void OnTouchEnd(IEvent evt)
        {
            if (mIsFinished)
            {
                StartRound();
            }
        }
    }
}
