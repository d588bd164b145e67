/*
 * Gaze cursor that sits on its local z axis at the hit distance and is scaled by that distance. It
 * fades to partial alpha when auto-hide is on and returns to full alpha on enter. Gaze-click
 * countdown runs one of two ways. With an active Animator, speed and hover parameter changes are
 * queued, and Update applies one per frame. Without one, a coroutine waits the delay and then
 * calls ConfirmGazeClick. StopGazeClickDelay cancels the coroutine and queues the hover-off
 * change.
 */
namespace PanoramaVideoDemo.UserRig.VRCamera
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using GalvaRio;
    using GalvaRio.CustomInput;
    using UnityEngine;

    /// <summary>
    /// 具有注视式动画点击提示功能的指针的基础封装指针。
    /// 其注视功能实现方式为：每个物体都会有一个注视点击确认时长，若少于注视点击确认时长，自动隐藏注视点击确认动画。
    /// 或者，直接处理注视时长，配合CD动画（动画播放状态完 =/= 管理器触发事件）;后者缺点为：由于CD的动态设置，可能会有时间差。
    /// </summary>
    public class EyeGazeRayCursor : RayCursorBase
    {
        /// <summary>
        /// Animator parameter names; they must match the countdown Animator's controller.
        /// </summary>
        private const string KEY_IS_HOVER_PARAM = "isHover";
        private const string KEY_SPEEDMULTI = "delaySpeedMultiplier";
        /// <summary>
        /// Alpha for the idle or auto-hidden cursor. CursorEnter restores 1.
        /// </summary>
        private const float fadeCursorAlpha = 0.4f;
        /// <summary>
        /// Scale per unit of distance, so a cursor 2 units away gets scale 0.08.
        /// </summary>
        private const float defaultCursorEndScale = 0.04f;
        [SerializeField]
        private SpriteRenderer cursorIcon;
        [SerializeField]
        private Animator gazeClickCDAnimator;
        [SerializeField]
        private int gazeTotalFrame = 80;
        [SerializeField]
        private int gazeFPS = 40;

        /// <summary>
        /// Replaced in Awake by the animation length in milliseconds.
        /// </summary>
        private int defaultGazeTimeMS = 2;

        /// <summary>
        /// Deferred Animator calls, applied one per frame in Update.
        /// </summary>
        private Queue<Action> animatorPropertySetterQueue;
        private Coroutine gazeDelayCoroutine;

        private void Awake()
        {
            this.SetCursorDistance(AppFeatureOption.DefaultBehaviourOptions.CAMERA_POINTER_DISTANCE);
            this.animatorPropertySetterQueue = new Queue<Action>();
            this.cursorIcon.enabled = AppFeatureOption.DefaultBehaviourOptions.ENABLE_CAMERA_GAZE_VISUALPOINT;

            // With the default fields, 80 frames * 1000 / 40 fps = 2000 ms, using integer
            // division.
            this.defaultGazeTimeMS = this.gazeTotalFrame * 1000 / this.gazeFPS;
        }

        private void Update()
        {
            // Each Update handles one action, so a start's speed change and hover flag land on
            // consecutive frames. An action dequeued while the Animator is missing or inactive is
            // dropped, not retried.
            if (this.animatorPropertySetterQueue.Count > 0)
            {
                // 仅当Animator已激活且被查看时，次过程才被开始。否则将会忽略此次事件
                if (this.animatorPropertySetterQueue.Peek() != null
                    && this.gazeClickCDAnimator != null && this.gazeClickCDAnimator.isActiveAndEnabled)
                {
                    this.animatorPropertySetterQueue.Dequeue().Invoke();
                }
                else
                {
                    this.animatorPropertySetterQueue.Dequeue();
                }
            }
        }

        public override void DisableCursor()
        {
            this.StopGazeClickDelay();
            this.gameObject.SetActive(false);
        }

        public override void EnableCursor()
        {
            this.gameObject.SetActive(true);
            if (this.autoHideCursor)
            {
                this.cursorIcon.color = this.cursorIcon.color.SetAlpha(fadeCursorAlpha);
            }
        }

        public override void SetCursorAutoHide(bool shouldAutoHide)
        {
            base.SetCursorAutoHide(shouldAutoHide);
            if (shouldAutoHide)
            {
                this.cursorIcon.color = this.cursorIcon.color.SetAlpha(fadeCursorAlpha);
            }
        }

        public override void StartGazeClickDelay()
        {
            this.StartGazeClickDelay(DataContainer.instance.gazeClickDelayMS);
        }

        public override void StartGazeClickDelay(int customDelayTimeMS)
        {
            if (this.gazeClickCDAnimator != null && this.gazeClickCDAnimator.isActiveAndEnabled)
            {
                // Delays under 500 ms, including zero and negatives, are replaced by the animation
                // length, which is 2000 ms by default.
                if (customDelayTimeMS < 500)
                {
                    customDelayTimeMS = this.defaultGazeTimeMS;
                }

                if (customDelayTimeMS != this.defaultGazeTimeMS)
                {
                    // The multiplier is the animation length divided by the wanted delay. A 4000
                    // ms delay gives 2000/4000 = 0.5, so the clip plays at half speed and finishes
                    // after 4 s. The 1.0f avoids integer division.
                    float multiply = 1.0f * this.defaultGazeTimeMS / customDelayTimeMS;
                    this.animatorPropertySetterQueue.Enqueue(() => this.gazeClickCDAnimator.SetFloat(KEY_SPEEDMULTI, multiply));
                }
                else
                {
                    this.animatorPropertySetterQueue.Enqueue(() => this.gazeClickCDAnimator.SetFloat(KEY_SPEEDMULTI, 1));
                }
                this.animatorPropertySetterQueue.Enqueue(() => this.gazeClickCDAnimator.SetBool(KEY_IS_HOVER_PARAM, true));
            }
            else
            {
                // The handle is kept so StopGazeClickDelay can cancel the pending confirm.
                this.gazeDelayCoroutine = this.StartCoroutine(this.StartGazeClickDelay_RawTime(customDelayTimeMS));
            }
        }

        private IEnumerator StartGazeClickDelay_RawTime(int customDelayTimeMS)
        {
            yield return new WaitForSeconds(customDelayTimeMS / 1000f);
            this.ConfirmGazeClick();
        }


        public override void StopGazeClickDelay()
        {
            if (this.gazeDelayCoroutine != null)
            {
                this.StopCoroutine(this.gazeDelayCoroutine);
            }
            // The queue is still null before Awake. The hover-off change is queued even on the
            // coroutine path, and Update drops it if the Animator is inactive.
            if (this.animatorPropertySetterQueue != null)
            {
                this.animatorPropertySetterQueue.Enqueue(() => this.gazeClickCDAnimator.SetBool(KEY_IS_HOVER_PARAM, false));
            }
        }

        public override void CursorDown()
        {
            // 停止CD动画（主要为防止 Down -> Up / Exit之间产生未停止的进度不为零的情况）
            this.StopGazeClickDelay();
        }

        public override void CursorEnter(GameObject targetObject, Vector3 intersectionPosition, bool isInteractive)
        {
            this.cursorIcon.color = this.cursorIcon.color.SetAlpha(1.0f);
        }

        public override void CursorExit(GameObject targetObject)
        {
            // 退出时，一般重置为初始状态
            this.StopGazeClickDelay();
            // Returns the cursor to the configured resting distance and scale.
            this.SetCursorDistance(AppFeatureOption.DefaultBehaviourOptions.CAMERA_POINTER_DISTANCE);

            if (this.autoHideCursor)
            {
                this.cursorIcon.color = this.cursorIcon.color.SetAlpha(fadeCursorAlpha);
            }
        }

        /// <summary>
        /// 同IEventSystemHandler.UpdateSelectedHandler()，一直保持更新自身的当前位置
        /// </summary>
        public override void CursorStay(GameObject targetObject, Vector3 intersectionPosition, bool isInteractive)
        {
            // Distance is taken from the user centre to the hit point. Because scale grows with
            // distance, the cursor keeps a constant apparent size.
            float distance = Vector3.Distance(UserRigManager.GetUserCenterPosition(), intersectionPosition);
            this.SetCursorDistance(distance);
        }

        public override void CursorUp()
        {
        }

        /// <summary>
        /// 注视确认后发送点击事件
        /// </summary>
        public override void ConfirmGazeClick()
        {
            // Only delegates to the base implementation.
            base.ConfirmGazeClick();

        }

        private void SetCursorDistance(float distance)
        {
            this.transform.localPosition = new Vector3(0, 0, distance);
            this.transform.localScale = Vector3.one * defaultCursorEndScale * distance;
        }


    }
}
