/*
 * Base of the cursors a RayInputDevice drives. The device tells it when the ray enters, stays on
 * and leaves a reaction and when the confirm button goes down and up. A gaze delay click waits the
 * given time and then raises gazeClickConfirmEvent, which the device turns into a confirm.
 */
using System;
using System.Collections;
using UnityEngine;

namespace GalvaRio.CustomInput
{
    public abstract class RayCursorBase : MonoBehaviour
    {
        public event Action gazeClickConfirmEvent;

        [SerializeField]
        protected int defaultGazeClickDelayMS = 2000;

        protected bool autoHideCursor = false;

        private Coroutine gazeClickDelayCoroutine;

        public virtual void EnableCursor()
        {
            gameObject.SetActive(true);
        }

        public virtual void DisableCursor()
        {
            StopGazeClickDelay();
            gameObject.SetActive(false);
        }

        public virtual void SetCursorAutoHide(bool shouldAutoHide)
        {
            autoHideCursor = shouldAutoHide;
        }

        public virtual void StartGazeClickDelay()
        {
            StartGazeClickDelay(defaultGazeClickDelayMS);
        }

        public virtual void StartGazeClickDelay(int customDelayTimeMS)
        {
            StopGazeClickDelay();
            if (isActiveAndEnabled)
            {
                gazeClickDelayCoroutine = StartCoroutine(GazeClickDelay(customDelayTimeMS));
            }
        }

        public virtual void StopGazeClickDelay()
        {
            if (gazeClickDelayCoroutine != null)
            {
                StopCoroutine(gazeClickDelayCoroutine);
                gazeClickDelayCoroutine = null;
            }
        }

        public virtual void CursorEnter(GameObject targetObject, Vector3 intersectionPosition, bool isInteractive)
        {
        }

        public virtual void CursorStay(GameObject targetObject, Vector3 intersectionPosition, bool isInteractive)
        {
        }

        public virtual void CursorExit(GameObject targetObject)
        {
            StopGazeClickDelay();
        }

        public virtual void CursorDown()
        {
        }

        public virtual void CursorUp()
        {
        }

        public virtual void ConfirmGazeClick()
        {
            if (gazeClickConfirmEvent != null)
            {
                gazeClickConfirmEvent();
            }
        }

        private IEnumerator GazeClickDelay(int delayTimeMS)
        {
            yield return new WaitForSeconds(delayTimeMS / 1000f);
            gazeClickDelayCoroutine = null;
            ConfirmGazeClick();
        }
    }
}
