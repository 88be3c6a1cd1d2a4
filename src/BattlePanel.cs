/*
 * Drives the battle screen's UI: the upcoming brick shape as centered brick icons with the focus
 * brick starred, the level number, a short fading error tip, and show/close animations. Init must
 * run before the other methods, because it looks up every child object they use. Brick icons are
 * cloned from a hidden template and reused across RefreshShape calls, and Dispose destroys them.
 */
using Common.Manager;
using DG.Tweening;
using System.Collections.Generic;
using UI;
using UnityEngine;
using UnityEngine.UI;

namespace Play.Scene.Impl.Battle
{
    public class BattlePanel : UIBase
    {
        private static Vector2 BRICK_SIZE = new Vector2(32, 32);

        public Transform shapeContainer;
        private Text mTips;
        private Text mTxtLevel;

        private GameObject mBrickPrefab;
        private List<BrickItem> mBricks = new List<BrickItem>();
        private Sequence mSequence;

        private static int ACTION_SHOW = Animator.StringToHash("Base Layer.Show");
        private static int ACTION_CLOSE = Animator.StringToHash("Base Layer.Close");
        private Animator mAnimator;

        public BattlePanel()
            : base("ui/battlepanel")
        {
        }

        protected override void Init()
        {
            base.Init();
            RectTransform rectTransform = ResTransform.Find("Top") as RectTransform;
            string deviceInfo = SystemInfo.deviceModel;
            // For these two device model strings only, the Top bar is pinned at 96% of the screen
            // height instead of keeping its prefab anchors.
            if (deviceInfo.Contains("iPhone10,3") || deviceInfo.Contains("iPhone10,6"))
            {
                rectTransform.anchorMin = new Vector2(0, 0.96f);
                rectTransform.anchorMax = new Vector2(1, 0.96f);
            }
            shapeContainer = ResTransform.Find("ShapeContainer");
            // The Brick child is only a template: it is hidden, and every icon is cloned from it.
            mBrickPrefab = shapeContainer.Find("Brick").gameObject;
            mBrickPrefab.SetActive(false);
            mTips = ResTransform.Find("Tips").GetComponent<Text>();
            mTips.gameObject.SetActive(false);
            mTxtLevel = ResTransform.Find("Top/TxtLevel").GetComponent<Text>();
            mAnimator = ResGameObject.GetComponent<Animator>();
        }

        public void RefreshShape(BrickShape shape)
        {
            // These offsets center the shape on the container origin. Example: a 3-column shape
            // gives startX = -48, so column 0 lands at -32 and column 2 at 32.
            float startX = -shape.column * BRICK_SIZE.x * 0.5f;
            float startY = -shape.row * BRICK_SIZE.y * 0.5f;
            int brickCount = 0;
            for (int i = 0; i < shape.indices.Length; i++)
            {
                GridIndex index = shape.indices[i];
                float x = startX + (index.columnIndex + 0.5f) * BRICK_SIZE.x;
                float y = startY + (index.rowIndex + 0.5f) * BRICK_SIZE.y;
                BrickItem item;
                // Icons are reused by index and cloned only when the list runs short, so the list
                // grows to the largest shape shown. The loop after this one hides the surplus
                // icons.
                if (brickCount < mBricks.Count)
                {
                    item = mBricks[brickCount];
                }
                else
                {
                    item = new BrickItem(Object.Instantiate(mBrickPrefab));
                    item.ResTransform.SetParent(shapeContainer, false);
                    mBricks.Add(item);
                }
                item.SetActive(true);
                item.ResTransform.localPosition = new Vector3(x, y, 0);
                item.SetStarEnable(shape.focus == i);
                brickCount++;
            }
            for (int i = brickCount; i < mBricks.Count; i++)
            {
                mBricks[i].SetActive(false);
            }
        }

        public void UpdateLevel(int level)
        {
            mTxtLevel.text = level.ToString();
        }

        public void ShowErrorTips()
        {
            // A running fade is killed first, so a repeated error restarts the full timing and the
            // old callback cannot hide the new tip early.
            if (mSequence != null)
            {
                mSequence.Kill();
                mSequence = null;
            }

            mTips.gameObject.SetActive(true);
            Color color = mTips.color;
            color.a = 1;
            mTips.color = color;
            // The tip is made fully opaque now, and this alpha-0 copy becomes the fade target. The
            // tip stays visible for 1 second, fades over 0.3 seconds, and is then hidden.
            color.a = 0;
            mSequence = DOTween.Sequence();
            mSequence.AppendInterval(1);
            mSequence.Append(mTips.DOColor(color, 0.3f));
            mSequence.AppendCallback(() => 
            {
                mSequence = null;
                mTips.gameObject.SetActive(false);
            });
        }

        public void Show()
        {
            // A zero fade time jumps straight to the state instead of blending.
            mAnimator.CrossFade(ACTION_SHOW, 0);
        }

        public void Close()
        {
            mAnimator.CrossFade(ACTION_CLOSE, 0);
        }

        public override void Dispose()
        {
            for (int i = 0; i < mBricks.Count; i++) {
                mBricks[i].Dispose();
            }
            // With the list cleared, RefreshShape must not be called after Dispose.
            mBricks = null;
            base.Dispose();
        }
    }
}
