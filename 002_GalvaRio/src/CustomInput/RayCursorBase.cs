/*
 * Base of the cursors a RayInputDevice drives. The device tells it when the ray enters, stays on
 * and leaves a reaction, when the confirm button goes down and up, and when a gaze delay click
 * starts and stops; the cursor raises gazeClickConfirmEvent once the delay has passed, which the
 * device turns into a confirm.
 */
using System;
using UnityEngine;

namespace GalvaRio.CustomInput {
	public abstract class RayCursorBase : MonoBehaviour {
		public event Action gazeClickConfirmEvent;

		protected bool autoHideCursor = false;

		public abstract void EnableCursor();

		public abstract void DisableCursor();

		public virtual void SetCursorAutoHide(bool shouldAutoHide) {
			autoHideCursor = shouldAutoHide;
		}

		public abstract void StartGazeClickDelay();

		public abstract void StartGazeClickDelay(int customDelayTimeMS);

		public abstract void StopGazeClickDelay();

		public abstract void CursorEnter(GameObject targetObject, Vector3 intersectionPosition, bool isInteractive);

		public abstract void CursorStay(GameObject targetObject, Vector3 intersectionPosition, bool isInteractive);

		public abstract void CursorExit(GameObject targetObject);

		public abstract void CursorDown();

		public abstract void CursorUp();

		public virtual void ConfirmGazeClick() {
			if (gazeClickConfirmEvent != null) {
				gazeClickConfirmEvent();
			}
		}
	}
}
