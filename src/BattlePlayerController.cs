/*
 * Controls the player piece. It spawns the player model, turns a tap on a cell's top face into a
 * path from PathUtil, and walks that path one hop per Update along a height-aware arc, reporting
 * each cell reached to the model through SetTarget. The dispatcher's pre_start and start events
 * put the player on the model's target cell and reset movement, and finish stops updates. When the
 * model reports bricks added on the player's destination or origin cell, the battle either ends or
 * the hop is redirected, depending on how far the hop has progressed.
 */
using Common.Event;
using Common.Touch;
using Common.Manager;
using Common.Pool;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using Audio;

namespace Play.Scene.Impl.Battle
{
    public class BattlePlayerController : BattleController
    {
        /// <summary>
        /// Speed is in world units per second and sets each hop's duration. The negative
        /// acceleration is the gravity used for hops that change height.
        /// </summary>
        private const float DEFAULT_MOVE_SPEED = 5f;
        private const float DEFAULT_ACCELERATE = -30f;

        public BattlePlayerController(BattleScene battleScene, BattleModel model, EventDispatcher eventDispatcher)
            : base(battleScene, model, eventDispatcher)
        {
        }

        private bool mIsStart;

        /// <summary>
        /// While a hop runs, mCurPosition already holds the destination cell and mPrePosition the
        /// origin. Both hold the same cell when the player stands still.
        /// </summary>
        private int mPrePosition;
        private int mCurPosition;

        /// <summary>
        /// Remaining cells of the tapped path, not including the cell the player started from.
        /// </summary>
        private List<int> mMoveList = new List<int>();
        private bool mIsMoving;
        private Vector3 mFrom;
        private Vector3 mTo;
        private float mVerticalSpeed;
        private float mAccelerate;
        private float mMoveTotalTime;
        private float mMoveTime;

        private bool mEnableTouch;
        private Vector3 mTouchPosition;

        private Transform mPlayer;

        public override void OnJoinScene()
        {
            base.OnJoinScene();
            mPlayer = Object.Instantiate(Resources.Load<GameObject>("battle/player")).transform;
            battleScene.Player = mPlayer;

            eventDispatcher.AddEventListener("pre_start", OnPreStart);
            eventDispatcher.AddEventListener("start", OnStartBattle);
            eventDispatcher.AddEventListener("finish", OnFinishBattle);

            model.AddEventListener(BattleModelEvent.AddBricks, OnAddBricks);
            TouchManager.Instance.AddEventListener(TouchEvent.TouchStart, OnTouchStart);
            TouchManager.Instance.AddEventListener(TouchEvent.TouchMove, OnTouchMove);
            TouchManager.Instance.AddEventListener(TouchEvent.TouchEnd, OnTouchEnd);
            TouchManager.Instance.AddEventListener(TouchEvent.TouchZoom, OnTouchZoom);
        }

        private void OnPreStart(IEvent evt)
        {
            mPlayer.position = battleScene.GetTop(model.TargetPosition);
            
            mCurPosition = model.TargetPosition;
            mPrePosition = mCurPosition;
        }

        private void OnStartBattle(IEvent evt)
        {
            mIsStart = true;

            // Clearing pending hops and touch state keeps a restarted battle from continuing a
            // path or tap left over from the previous one.
            mEnableTouch = false;
            mMoveList.Clear();
            mIsMoving = false;

            mPlayer.position = battleScene.GetTop(model.TargetPosition);

            mCurPosition = model.TargetPosition;
            mPrePosition = mCurPosition;
        }

        private void OnFinishBattle(IEvent evt)
        {
            mIsStart = false;
        }

        private void OnAddBricks(IEvent evt)
        {
            AddBricksData data = (AddBricksData)evt.Data;
            // Only drops on the cell the player is heading to, or standing on, matter here.
            if (data.positions.Contains(mCurPosition))
            {
                // A player standing still counts as past halfway, because mMoveTime is then at
                // least mMoveTotalTime (both are 0 before the first hop), so the battle ends.
                if (mMoveTime >= mMoveTotalTime * 0.5f)
                {
                    eventDispatcher.Dispatch("finish", null);
                }
                else if (data.positions.Contains(mPrePosition))
                {
                    // Before halfway, if the origin is also covered there is nowhere to fall back
                    // to and the battle ends. Otherwise the hop restarts from the player's current
                    // point toward the raised destination.
                    eventDispatcher.Dispatch("finish", null);
                }
                else
                    UpdateMoveInfo();
            }
        }

        private void OnTouchStart(IEvent evt)
        {
            if (!mIsStart)
                return;
            mEnableTouch = true;
            mTouchPosition = ((TouchData)evt.Data).position;
        }

        private void OnTouchMove(IEvent evt)
        {
            if (!mIsStart)
                return;
            // A finger that moves more than 50 units from where it went down is treated as a drag,
            // not a tap.
            if (Vector3.Distance(((TouchMoveData)evt.Data).position, mTouchPosition) > 50f)
                mEnableTouch = false;
        }

        private void OnTouchEnd(IEvent evt)
        {
            // A tap counts only if no drag or zoom cancelled it and the scene is not locked.
            if (!mIsStart || !mEnableTouch || battleScene.IsLock)
                return;
            TouchEndData data = (TouchEndData)evt.Data;
            Ray ray = Camera.main.ScreenPointToRay(data.position);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit))
            {
                // Only hits on upward-facing top surfaces select a cell; hits on side faces are
                // ignored.
                if (hit.normal != Vector3.up)
                    return;
                int gridPos = battleScene.GetGridPosition(hit.point);
                if (gridPos < 0)
                    return;
                // 判断结果并送出事件
                List<int> path = PathUtil.Find(model.Grid, model.Row, model.Column, mCurPosition, gridPos);
                if (path != null)
                {
                    mMoveList.Clear();
                    // path[0] is the cell the player is on, so queueing starts at index 1.
                    for (int i = 1; i < path.Count; i++)
                        mMoveList.Add(path[i]);
                    OnClickSuccess(gridPos);
                }
                else
                    OnClickFail();
            }
        }

        /// <summary>
        /// A hop is allowed only between edge-adjacent cells (Manhattan distance 1), and it may
        /// climb at most one level while dropping any amount. Example: height 2 to 3 passes, 2 to 4
        /// fails, 3 to 0 passes.
        /// </summary>
        private bool CanMove(int fromGridPosition, int toGridPosition)
        {
            int fromGridValue = model.Grid[fromGridPosition];
            int toGridValue = model.Grid[toGridPosition];
            if (fromGridValue + 1 >= toGridValue)
            {
                int fromRow, fromColumn;
                model.GetRowAndColumnIndex(fromGridPosition, out fromRow, out fromColumn);
                int toRow, toColumn;
                model.GetRowAndColumnIndex(toGridPosition, out toRow, out toColumn);
                if (System.Math.Abs(fromRow - toRow) + System.Math.Abs(fromColumn - toColumn) == 1)
                {
                    return true;
                }
                return false;
            }
            return false;
        }

        private void OnTouchZoom(IEvent evt)
        {
            mEnableTouch = false;
        }

        private void OnClickFail()
        {
            AudioManager.Instance.PlaySound("audio/sound_clickfail");
            eventDispatcher.Dispatch("click_fail", null);
        }

        private void OnClickSuccess(int gridPosition)
        {
            AudioManager.Instance.PlaySound("audio/sound_click");
            ShowClickEffect(battleScene.GetTop(gridPosition));
            eventDispatcher.Dispatch("click_success", null);
        }

        private void ShowClickEffect(Vector3 position)
        {
            CoroutineManager.Instance.StartCoroutine(ShowEffectFromPool(CLICK_EFFECT_POOL, position, 0.5f));
        }

        /// <summary>
        /// Takes an object from the pool, places it, and returns it to the same pool after the
        /// given number of seconds.
        /// </summary>
        private IEnumerator ShowEffectFromPool(Pool<GameObject> pool, Vector3 position, float time)
        {
            GameObject effect = pool.Create();
            effect.transform.position = position;

            yield return new WaitForSeconds(time);

            pool.Release(effect);
        }

        public override void Update(float time)
        {
            if (!mIsStart)
                return;
            base.Update(time);
            MovePlayer(time);
        }

        private void MovePlayer(float time)
        {
            if (mIsMoving)
            {
                mMoveTime += time;
                // On arrival the player snaps exactly to the target, the origin is updated and the
                // model is told the new cell. The next queued hop starts on a later frame.
                if (mMoveTime >= mMoveTotalTime)
                {
                    mIsMoving = false;
                    battleScene.Player.position = mTo;
                    // 记录上一个位置
                    mPrePosition = mCurPosition;
                    // 告诉model现在在哪个位置
                    model.SetTarget(mCurPosition);
                    return;
                }
                float proportion = mMoveTime / mMoveTotalTime;
                // The horizontal axes move linearly with the elapsed fraction. Height follows y =
                // v*t + a*t*t/2 with v and a from UpdateMoveInfo, which reaches the target height
                // exactly at mMoveTotalTime.
                Vector3 position = new Vector3(
                    mFrom.x + (mTo.x - mFrom.x) * proportion,
                    mFrom.y + mVerticalSpeed * mMoveTime + 0.5f * mAccelerate * mMoveTime * mMoveTime,
                    mFrom.z + (mTo.z - mFrom.z) * proportion);
                battleScene.Player.position = position;
            }
            else
            {
                if (mMoveList.Count <= 0)
                    return;
                int gridPos = mMoveList[0];
                // Each hop is checked against the grid when it starts, because dropped bricks may
                // have changed heights since the path was found. A blocked hop discards the rest
                // of the path.
                if (!CanMove(mCurPosition, gridPos))
                {
                    mMoveList.Clear();
                    return;
                }
                mCurPosition = gridPos;
                mMoveList.RemoveAt(0);

                UpdateMoveInfo();
            }
        }

        private void UpdateMoveInfo()
        {
            // Hop time is straight-line distance divided by speed. Example: 1 unit across and 1 up
            // gives 1.414 / 5 = 0.283 s. With a = -30, the starting vertical speed is (1 + 15 *
            // 0.08) / 0.283, about 7.8, so the player arcs above the target and then lands on it.
            // On the same plane, a = 0 and v = 0, giving a straight slide.
            mFrom = battleScene.Player.position;
            mTo = battleScene.GetTop(mCurPosition);
            bool isSamePlane = System.Math.Abs(mFrom.y - mTo.y) <= 0.01f;
            mMoveTotalTime = Vector3.Distance(mFrom, mTo) / DEFAULT_MOVE_SPEED;
            mMoveTime = 0;
            mAccelerate = isSamePlane ? 0 : DEFAULT_ACCELERATE;
            mVerticalSpeed = (mTo.y - mFrom.y - 0.5f * mAccelerate * mMoveTotalTime * mMoveTotalTime) / mMoveTotalTime;
            FaceToDestination();
            mIsMoving = true;
        }

        private void FaceToDestination()
        {
            // World z maps to the 2D y axis, so angle 0 faces +z. Vector2.Angle is unsigned, so
            // moves toward -x are negated. Example: toward +x gives 90 degrees, toward -x gives
            // -90.
            Vector2 dir = new Vector2(mTo.x - mFrom.x, mTo.z - mFrom.z);
            float angle = Vector2.Angle(Vector2.up, dir);
            if (dir.x < 0)
                angle = -angle;
            battleScene.Player.rotation = Quaternion.AngleAxis(angle, Vector3.up);
        }

        public override void OnLeaveScene()
        {
            // Destroys the player instance and removes each listener that OnJoinScene added, so
            // the controller can join again without duplicate handlers.
            Object.Destroy(mPlayer.gameObject);
            mPlayer = null;
            battleScene.Player = null;
            eventDispatcher.RemoveEventListener("pre_start", OnPreStart);
            eventDispatcher.RemoveEventListener("start", OnStartBattle);
            eventDispatcher.RemoveEventListener("finish", OnFinishBattle);

            model.RemoveEventListener(BattleModelEvent.AddBricks, OnAddBricks);
            TouchManager.Instance.RemoveEventListener(TouchEvent.TouchStart, OnTouchStart);
            TouchManager.Instance.RemoveEventListener(TouchEvent.TouchMove, OnTouchMove);
            TouchManager.Instance.RemoveEventListener(TouchEvent.TouchEnd, OnTouchEnd);
            TouchManager.Instance.RemoveEventListener(TouchEvent.TouchZoom, OnTouchZoom);
            base.OnLeaveScene();
        }

        /// <summary>
        /// The pool is static, so its effect objects are shared by all controllers; each click
        /// effect is released 0.5 seconds after a successful tap.
        /// </summary>
        private static Pool<GameObject> CLICK_EFFECT_POOL = new Pool<GameObject>(
            new GameObjectCreator(Resources.Load<GameObject>("battle/effect/effect_click")));
    }
}
