/*
 * Builds and runs the board: one base block per grid cell, a stack of colored pillars per cell
 * matching its height, and a timed cycle that picks where the next brick shape lands and drops it
 * there. pre_start rebuilds materials, blocks and pillars from the model, and start begins the
 * cycle. Each cycle waits 2 seconds with preview markers that follow the player's target cell,
 * warns for 2 seconds with a looping sound, then tweens new pillars down and passes the covered
 * cells to model.AddBricks before waiting again. finish stops the cycle, the sound and the warning
 * markers.
 */
using UnityEngine;
using Common.Event;
using System.Collections.Generic;
using Common.Pool;
using Common.Manager;
using DG.Tweening;
using Audio;
using Play.Effect;

namespace Play.Scene.Impl.Battle
{
    /// <summary>
    /// Pair of end colors; AddMaterials spreads evenly spaced pillar colors between them.
    /// </summary>
    public class ColorRange
    {
        public Color from;
        public Color to;

        public ColorRange(Color from, Color to)
        {
            this.from = from;
            this.to = to;
        }
    }

    public class BattleSceneController : BattleController
    {
        /// <summary>
        /// These pools are static and shared by every instance. The pillar prefab's material is the
        /// source that each tinted pillar material copies.
        /// </summary>
        private static GameObject PILLAR_PREFAB = Resources.Load<GameObject>("battle/pillar");
        private static Pool<GameObject> PILLAR_POOL = new Pool<GameObject>(new GameObjectCreator(PILLAR_PREFAB));

        private static GameObject GROUP_PREFAB = Resources.Load<GameObject>("battle/group");
        private static Pool<GameObject> GROUP_POOL = new Pool<GameObject>(new GameObjectCreator(GROUP_PREFAB));

        public BattleSceneController(BattleScene battleScene, BattleModel model, EventDispatcher eventDispatcher)
            : base(battleScene, model, eventDispatcher)
        {
            MeshRenderer meshRenderer = PILLAR_PREFAB.transform.Find("Pillar").GetComponent<MeshRenderer>();
            mPillarMaterial = meshRenderer.sharedMaterial;
        }

        private GameObject[] mGroups;
        private List<GameObject>[] mPillars;
        /// <summary>
        /// Materials are indexed by stack level, so the pillar at height h uses mMaterials[h]. Each
        /// AddMaterials call appends COLOR_RANGE_COUNT more.
        /// </summary>
        private List<Material> mMaterials;
        private static int COLOR_RANGE_COUNT = 10;
        private static ColorRange[] COLOR_RANGES = new ColorRange[]
        {
            new ColorRange(new Color(254/256f, 156/256f, 148/256f, 1f), new Color(193/256f, 181/256f, 249/256f, 1f)),
            new ColorRange(new Color(193/256f, 181/256f, 249/256f, 1), new Color(255/256f, 200/256f, 130/256f, 1f)),
            new ColorRange(new Color(255/256f, 200/256f, 130/256f, 1), new Color(214/256f, 229/256f, 100/256f, 1f)),
            new ColorRange(new Color(214/256f, 229/256f, 100/256f, 1), new Color(127/256f, 209/256f, 242/256f, 1f)),
            new ColorRange(new Color(127/256f, 209/256f, 242/256f, 1f), new Color(184/256f, 226/256f, 114/256f, 1f)),
            new ColorRange(new Color(184/256f, 226/256f, 114/256f, 1f), new Color(255/256f, 155/256f, 248/256f, 1f)),
            new ColorRange(new Color(255/256f, 155/256f, 248/256f, 1f), new Color(127/256f, 229/256f, 195/256f, 1f)),
            new ColorRange(new Color(127/256f, 229/256f, 195/256f, 1f), new Color(225/256f, 229/256f, 109/256f, 1f)),
            new ColorRange(new Color(225/256f, 229/256f, 109/256f, 1f), new Color(127/256f, 209/256f, 242/256f, 1f)),
            new ColorRange(new Color(127/256f, 209/256f, 242/256f, 1f), new Color(255/256f, 170/256f, 150/256f, 1f)),
            new ColorRange(new Color(255/256f, 170/256f, 150/256f, 1f), new Color(214/256f, 229/256f, 100/256f, 1f)),
            new ColorRange(new Color(214/256f, 229/256f, 100/256f, 1f), new Color(254/256f, 156/256f, 148/256f, 1f))
        };
        private int mRangeIndex;
        private Material mPillarMaterial;
        private Material mBaseMaterial;

        private const float WAITING_TIME = 2f;
        private const float WARNING_TIME = 2f;
        private float mTime;
        /// <summary>
        /// mState changes only while mIsStart is set. DROP has no timeout and lasts until the drop
        /// tween completes.
        /// </summary>
        private SceneState mState;
        private bool mIsStart;

        /// <summary>
        /// -1 means no warning sound is playing.
        /// </summary>
        private int mWarningSoundId = -1;

        private List<int> mDropBricks = new List<int>();
        /// <summary>
        /// Cell where the shape's focus brick will land. After clamping, this can differ from the
        /// target cell.
        /// </summary>
        private int mFocusDrop = -1;

        private List<EffectPlayer> mWarningEffects = new List<EffectPlayer>();
        private List<EffectPlayer> mReviewEffects = new List<EffectPlayer>();
        private EffectPlayer mFocusReview;

        public override void OnJoinScene()
        {
            base.OnJoinScene();
            int gridLength = model.Grid.Length;
            mGroups = new GameObject[gridLength];
            mPillars = new List<GameObject>[gridLength];
            for (int i = 0; i < gridLength; i++)
            {
                mPillars[i] = new List<GameObject>(10);
            }
            mMaterials = new List<Material>(COLOR_RANGE_COUNT);

            eventDispatcher.AddEventListener("pre_start", OnPreStart);
            eventDispatcher.AddEventListener("start", OnStart);
            eventDispatcher.AddEventListener("finish", OnFinish);

            model.AddEventListener(BattleModelEvent.TargetPositionUpdate, OnTargetPositionUpdate);
        }
        
        private void OnPreStart(IEvent evt)
        {
            // Materials created with new Material are destroyed before rebuilding, so a restart
            // does not keep the old copies. AddMaterials then picks a fresh color range, whose
            // start color CreateGroups also uses for the base blocks.
            for (int i = 0; i < mMaterials.Count; i++)
            {
                Object.Destroy(mMaterials[i]);
            }
            mMaterials.Clear();
            AddMaterials();
            ClearReviewEffect();
            ClearGroups();
            CreateGroups();
            ClearPillars();
            CreatePillars();
        }

        private void OnStart(IEvent evt)
        {
            TalkingDataGA.OnEvent("StartGame", null);
            mIsStart = true;
            mState = SceneState.WAITING;
            mTime = 0;
            UpdateDropBrick();
            UpdateReviewEffect();
        }

        private void OnFinish(IEvent evt)
        {
            mIsStart = false;
            StopWarningSound();
            ClearWarningEffect();
        }

        private void OnTargetPositionUpdate(IEvent evt)
        {
            // The footprint follows the player only in WAITING; once the warning starts, it is
            // fixed for that drop.
            if (mState == SceneState.WAITING)
            {
                UpdateDropBrick();
                UpdateReviewEffect();
            }
        }

        public override void Update(float time)
        {
            base.Update(time);
            if (!mIsStart)
                return;
            mTime += time;
            // Example timeline from start: 0 to 2 s is WAITING with preview markers, 2 to 4 s is
            // WARNING with sound and warning markers, then DROP lasts until OnDropBrickCompleted
            // resets to WAITING with mTime at 0.
            switch (mState)
            {
                case SceneState.WAITING:
                    if (mTime >= WAITING_TIME)
                    {
                        mTime = 0;
                        mState = SceneState.WARNING;
                        PlayWarningSound();
                        ClearReviewEffect();
                        ShowWarningEffect();
                        model.UpdateBrickShape();
                    }
                    break;
                case SceneState.WARNING:
                    if (mTime >= WARNING_TIME)
                    {
                        mTime = 0;
                        mState = SceneState.DROP;
                        StopWarningSound();
                        ShowDropBrick();
                    }
                    break;
            }
        }

        private void UpdateDropBrick()
        {
            mDropBricks.Clear();
            int rowIndex, columnIndex;
            // The shape is placed so its focus brick sits on the target cell, then shifted back
            // inside the grid. Example: with 5 columns, a 3-column shape whose focus is at column
            // 2, and target column 0, columnIndex becomes -2 and is clamped to 0, so the focus
            // lands on column 2.
            model.GetRowAndColumnIndex(model.TargetPosition, out rowIndex, out columnIndex);
            BrickShape shape = model.Shape;
            GridIndex index = shape.indices[shape.focus];
            rowIndex -= index.rowIndex;
            columnIndex -= index.columnIndex;
            if (rowIndex < 0)
                rowIndex = 0;
            else if (rowIndex + shape.row > model.Row)
                rowIndex = model.Row - shape.row;
            if (columnIndex < 0)
                columnIndex = 0;
            else if (columnIndex + shape.column > model.Column)
                columnIndex = model.Column - shape.column;

            for (int i = 0; i < shape.indices.Length; i++)
            {
                GridIndex gridIndex = shape.indices[i];
                int position = model.GetPosition(rowIndex + gridIndex.rowIndex, columnIndex + gridIndex.columnIndex);
                mDropBricks.Add(position);
                if (i == shape.focus)
                {
                    mFocusDrop = position;
                }
            }
        }

        private void UpdateReviewEffect()
        {
            // Old markers are released first, so each call shows exactly one review marker per
            // footprint cell plus one focus marker.
            ClearReviewEffect();

            for (int i = 0; i < mDropBricks.Count; i++)
            {
                Vector3 position = battleScene.GetTop(mDropBricks[i]);
                EffectPlayer effectPlayer = EffectPlayer.Create("battle/effect/review");
                effectPlayer.ResTransform.position = position;
                mReviewEffects.Add(effectPlayer);
            }
            mFocusReview = EffectPlayer.Create("battle/effect/focus");
            mFocusReview.ResTransform.position = battleScene.GetTop(mFocusDrop);
        }

        private void ClearReviewEffect()
        {
            for (int i = 0; i < mReviewEffects.Count; i++)
            {
                EffectPlayer.Release(mReviewEffects[i]);
            }
            mReviewEffects.Clear();
            if (mFocusReview != null)
            {
                EffectPlayer.Release(mFocusReview);
                mFocusReview = null;
            }
        }

        private void ShowWarningEffect()
        {
            ClearWarningEffect();

            for (int i = 0; i < mDropBricks.Count; i++)
            {
                Vector3 position = battleScene.GetTop(mDropBricks[i]);
                EffectPlayer effectPlayer = EffectPlayer.Create("battle/effect/warning");
                effectPlayer.ResTransform.position = position;
                mWarningEffects.Add(effectPlayer);
            }
        }

        private void ClearWarningEffect()
        {
            for (int i = 0; i < mWarningEffects.Count; i++)
            {
                EffectPlayer.Release(mWarningEffects[i]);
            }
            mWarningEffects.Clear();
        }

        private void ShowDropBrick()
        {
            // All pillar tweens are joined so the pillars fall together. Each starts 10 units
            // above its cell's top and lands in 0.2 s.
            Sequence sequence = DOTween.Sequence();

            for (int i = 0; i < mDropBricks.Count; i++)
            {
                int position = mDropBricks[i];
                int prev = model.Grid[position];
                Vector3 top = battleScene.GetTop(position);

                GameObject pillar = PILLAR_POOL.Create();
                pillar.transform.position = top + Vector3.up * 10;
                sequence.Join(pillar.transform.DOMove(top, 0.2f));
                // The cell's current height picks the material, so the new pillar gets the color
                // of the next level. If that level has no material yet, AddMaterials appends
                // another batch from a new random range.
                if (prev >= mMaterials.Count)
                    AddMaterials();
                MeshRenderer meshRenderer = pillar.transform.Find("Pillar").GetComponent<MeshRenderer>();
                meshRenderer.sharedMaterial = mMaterials[prev];

                mPillars[position].Add(pillar);
            }

            sequence.OnComplete(OnDropBrickCompleted);
        }

        /// <summary>
        /// The grid is updated only after the pillars land. A new footprint and its preview then
        /// start the next WAITING phase from the model's current target.
        /// </summary>
        private void OnDropBrickCompleted()
        {
            AudioManager.Instance.PlaySound("audio/sound_bomb");
            ClearWarningEffect();
            for (int i = 0; i < mDropBricks.Count; i++)
            {
                Vector3 position = battleScene.GetTop(mDropBricks[i]);
                EffectPlayer.ShowEffect("battle/effect/drop", position);
            }

            model.AddBricks(mDropBricks);

            mState = SceneState.WAITING;
            mTime = 0;
            UpdateDropBrick();
            UpdateReviewEffect();
        }

        private void AddMaterials()
        {
            // Each batch picks a random range and steps through it in COLOR_RANGE_COUNT equal
            // parts, skipping from and ending exactly on to. Example with 10 steps: material 0 is
            // from + 0.1 * (to - from), and material 9 equals to.
            mRangeIndex = Random.Range(0, COLOR_RANGES.Length);
            ColorRange range = COLOR_RANGES[mRangeIndex];
            Color rangeDelta = (range.to - range.from) / COLOR_RANGE_COUNT;
            for (int i = 0; i < COLOR_RANGE_COUNT; i++)
            {
                Color newColor = range.from + rangeDelta * (i + 1);
                Material newMaterial = new Material(mPillarMaterial);
                newMaterial.SetColor("_Color", newColor);
                mMaterials.Add(newMaterial);
            }
        }

        private void CreateGroups()
        {
            int gridLength = model.Grid.Length;
            for (int i = 0; i < gridLength; i++)
            {
                GameObject group = GROUP_POOL.Create();
                MeshRenderer meshRenderer = group.transform.Find("Cube").GetComponent<MeshRenderer>();
                // One base material is copied, tinted with the current range's start color, and
                // shared by every block. ClearGroups destroys it.
                if (mBaseMaterial == null)
                {
                    mBaseMaterial = new Material(meshRenderer.sharedMaterial);
                    mBaseMaterial.SetColor("_Color", COLOR_RANGES[mRangeIndex].from);
                }
                meshRenderer.sharedMaterial = mBaseMaterial;
                Vector3 position = battleScene.GetBottom(i);
                group.transform.position = position;
                mGroups[i] = group;
            }
        }

        private void CreatePillars()
        {
            for (int i = 0; i < model.Grid.Length; i++)
            {
                int height = model.Grid[i];
                if (height <= 0)
                    continue;
                Vector3 position = battleScene.GetBottom(i);
                // A cell of height h gets h pillars stacked upward from its bottom, one ItemSize.y
                // apart, with pillar j using material j.
                for (int j = 0; j < height; j++)
                {
                    GameObject pillar = PILLAR_POOL.Create();
                    pillar.transform.position = position + Vector3.up * battleScene.ItemSize.y * j;

                    mPillars[i].Add(pillar);

                    if (j >= mMaterials.Count)
                        AddMaterials();
                    MeshRenderer meshRenderer = pillar.transform.Find("Pillar").GetComponent<MeshRenderer>();
                    meshRenderer.sharedMaterial = mMaterials[j];
                }
            }
        }

        private void ClearGroups()
        {
            if (mBaseMaterial != null)
            {
                Object.Destroy(mBaseMaterial);
                mBaseMaterial = null;
            }
            // Blocks go back to the pool instead of being destroyed. Slots are nulled so a second
            // clear skips them.
            for (int i = 0; i < mGroups.Length; i++)
            {
                if (mGroups[i] != null)
                {
                    GROUP_POOL.Release(mGroups[i]);
                    mGroups[i] = null;
                }
            }
        }

        private void ClearPillars()
        {
            for (int i = 0; i < mPillars.Length; i++)
            {
                List<GameObject> list = mPillars[i];
                for (int j = 0; j < list.Count; j++)
                {
                    PILLAR_POOL.Release(list[j]);
                }
                mPillars[i].Clear();
            }
        }

        private void PlayWarningSound()
        {
            // This guard keeps the looping sound from being started twice; StopWarningSound resets
            // the id to -1.
            if (mWarningSoundId >= 0)
                return;
            mWarningSoundId = AudioManager.Instance.PlaySound("audio/sound_warning", true);
        }

        private void StopWarningSound()
        {
            if (mWarningSoundId < 0)
                return;
            AudioManager.Instance.StopSound(mWarningSoundId);
            mWarningSoundId = -1;
        }

        /// <summary>
        /// Stops the sound and markers, unsubscribes the four handlers that OnJoinScene added, and
        /// returns blocks and pillars to their pools.
        /// </summary>
        public override void OnLeaveScene()
        {
            StopWarningSound();
            ClearWarningEffect();
            ClearReviewEffect();
            eventDispatcher.RemoveEventListener("pre_start", OnPreStart);
            eventDispatcher.RemoveEventListener("start", OnStart);
            eventDispatcher.RemoveEventListener("finish", OnFinish);

            model.RemoveEventListener(BattleModelEvent.TargetPositionUpdate, OnTargetPositionUpdate);
            ClearGroups();
            ClearPillars();
            base.OnLeaveScene();
        }
    }
}
