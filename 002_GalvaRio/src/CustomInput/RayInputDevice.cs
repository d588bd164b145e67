using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityAction = UnityEngine.Events.UnityAction;
using UnityEvent = UnityEngine.Events.UnityEvent;
using UnityEngine;

namespace GalvaRio.CustomInput {
	/// <summary>
	/// Ray referenced input device.
	/// Cast ray and finding the first reaction, pass the input to it if action is assigned.
	/// What is a "Reaction"? A "Reaction" is a input action + input source combined. Created and maintained
	/// in the input device itself, which means the input source in fact handles everything.
	/// </summary>
	public class RayInputDevice : InputDevice,
				IInputSource<RayInputReaction> {
		private const float GAZE_THREADSHOLD_DEGREE = 1.0f;

		/// <summary>
		/// All reaction that binded with this input device are stored here, including some
		/// inactive ones.
		/// </summary>
		protected HashSet<RayInputReaction> bindedReactionSet;

		[SerializeField] private LayerMask includedLayers = default;
		[SerializeField] private float rayLength = 100;
		[SerializeField] private RayCursorBase cursor = default;

		[Header("Gaze Delay Click")]
		[SerializeField] private bool enableGazeDelayClick = false;
		[SerializeField] private bool enableGazeClickProtection = false;
		[SerializeField] private bool enableExtraConfirmClick = false;
		[Header("Debug")]
		[SerializeField] private bool showDebugRay = false;

		private bool gazeDelayClickable = false;

		private RayInputReaction activeTopReaction;
		private HashSet<RayInputReaction> activeInputReaction;
		private HashSet<RayInputReaction> lastInputReaction;
		private RayInputReaction firstGIR;
		private Vector3 firstGIRPoint = default;

		private bool isGazeInputDown = false;
		private bool isGazeInputDown_TopSwitched = false;

		protected override void Awake() {
			base.Awake();

			activeInputReaction = new HashSet<RayInputReaction>();
			lastInputReaction = new HashSet<RayInputReaction>();
			bindedReactionSet = new HashSet<RayInputReaction>();

			if (cursor != null) {
				cursor.gazeClickConfirmEvent -= GazeClickConfirm;
				cursor.gazeClickConfirmEvent += GazeClickConfirm;
			}
		}

		protected override void OnEnable() {
			base.OnEnable();
			SetEnableGazeClick(enableGazeDelayClick);
		}

		protected override void OnDisable() {
			base.OnDisable();
			ClearAllReaction();
		}

		private void OnDestroy() {
			if (cursor != null) {
				cursor.gazeClickConfirmEvent -= GazeClickConfirm;
			}
		}

		protected override void ClearAllReaction() {
			ReleaseGazeInputReaction(lastInputReaction);
			lastInputReaction.Clear();
			ClearTopReaction();

			ClearBindedReaction<RayInputReaction>();
		}

		protected void ClearTopReaction() {
			if (activeTopReaction != null) {
				if (cursor != null) {
					if (enableGazeDelayClick) {
						cursor.StopGazeClickDelay();
					}

					cursor.CursorExit(activeTopReaction.gameObject);
				}

				activeTopReaction = null;
			}
		}

		private void ReleaseGazeInputReaction(IEnumerable<RayInputReaction> girSet) {
			foreach (var gir in girSet) {
				gir.RayOut(deviceID);
				UnbindReaction(gir);
			}
		}

		public void SetNewCursor(RayCursorBase newCursor) {
			if (cursor == newCursor) {
				return;
			}

			// remove the event from old cursor
			if (cursor != null) {
				cursor.gazeClickConfirmEvent -= GazeClickConfirm;
			}

			cursor = newCursor;

			// bind new one
			if (cursor != null) {
				cursor.gazeClickConfirmEvent += GazeClickConfirm;
			}

			// update
			SetEnableCursor(true);
		}

		/// <summary>
		/// Set if you want this ray show the cursor or not.
		/// </summary>
		/// <param name="shouldOn"></param>
		public void SetEnableCursor(bool shouldOn) {
			if (cursor == null) { return; }

			if (shouldOn) {
				cursor.EnableCursor();
			} else {
				cursor.DisableCursor();
			}
		}

		public void SetAutoHideCursor(bool shouldAutoHide) {
			if (cursor == null) { return; }
			cursor.SetCursorAutoHide(shouldAutoHide);
		}
		#region bind/unbind
		/// <summary>
		/// Get the correct binded reaction set when the bind/unbind/refresh functions were called,
		/// to avoid redundancy on creating binding/unbinding functions for each type of input reaction.
		/// </summary>
		/// <typeparam name="T">Reaction class type, must derived from InputBehaviour.</typeparam>
		/// <returns>The binded reaction set that base on the specified type.</returns>
		protected override HashSet<T> GetBindedReactionSet<T>() {
			return bindedReactionSet as HashSet<T>;
		}

		public void BindReaction(RayInputReaction reaction) {
			BindReactionBase(reaction);
		}
		public void UnbindReaction(RayInputReaction reaction) {
			UnbindReactionBase(reaction);
		}
		protected override void RefreshAllReaction() {
			RefreshBindedReaction<RayInputReaction>();
		}
		#endregion //bind/unbind
		private void Update() {
			// ray cast update
			Update_CastRay();

			// top reaction
			Update_TopReaction();

			// reaction in/out catch
			Update_ReactionChange();

			// confirm click
			Update_ConfirmClickDetection();
		}

		/// <summary>
		/// Ray castring updating part.
		/// </summary>
		private void Update_CastRay() {
			Ray ray = new Ray(transform.position, transform.forward);

			firstGIR = null;
			firstGIRPoint = default;

			InputUtility.GetRaycastResult(ray, rayLength, includedLayers,
			ref activeInputReaction, out firstGIR, out firstGIRPoint,
			showDebugRay);
		}

		/// <summary>
		/// Finding the top reaction updating part.
		/// </summary>
		private void Update_TopReaction() {
			if (firstGIR != activeTopReaction) {
				// leave last reaction hit
				if (activeTopReaction != null) {
					if (cursor != null) {
						if (enableGazeDelayClick) {
							cursor.StopGazeClickDelay();
						}

						cursor.CursorExit(activeTopReaction.gameObject);
					}

					activeTopReaction = null;
				}

				// if first is null, means not hitting anything
				if (firstGIR != null) {
					activeTopReaction = firstGIR;

					if (cursor != null) {
						cursor.CursorEnter(firstGIR.gameObject, firstGIRPoint, firstGIR.gazeDelayClickConfirm);

						// gaze click
						if (enableGazeDelayClick && gazeDelayClickable
						&& firstGIR.gazeDelayClickConfirm) {
							if (firstGIR.gazeDelayClickConfirmUseCustomTime) {
								cursor.StartGazeClickDelay(firstGIR.gazeDelayClickConfirmCustomTimeMS);
							} else {
								cursor.StartGazeClickDelay();
							}
						}
					}
				}

				// set a flag that switched because of ray switched
				if (isGazeInputDown) {
					isGazeInputDown_TopSwitched = true;
				}
			}
			else if (cursor != null && activeTopReaction != null) {
				cursor.CursorStay(activeTopReaction.gameObject, firstGIRPoint, activeTopReaction.gazeDelayClickConfirm);

				// trigger ray stay event on reaction
				activeTopReaction.RayStay(deviceID, activeTopReaction.transform.InverseTransformPoint(firstGIRPoint));
			}
		}

		/// <summary>
		/// In/Out reaction detection updating part.
		/// </summary>
		private void Update_ReactionChange() {
			if (activeInputReaction.Count > 0) {
				// reaction enter
				var enterSet = new HashSet<RayInputReaction>(activeInputReaction);
				enterSet.ExceptWith(lastInputReaction);

				foreach (var reaction in enterSet) {
					reaction.RayIn(deviceID);
					BindReaction(reaction);
				}

				// reaction exit
				var exitSet = new HashSet<RayInputReaction>(lastInputReaction);
				exitSet.ExceptWith(activeInputReaction);

				foreach (var reaction in exitSet) {
					reaction.RayOut(deviceID);
					UnbindReaction(reaction);
				}
			} else {
				// leave last reaction hit
				ReleaseGazeInputReaction(lastInputReaction);
				ClearTopReaction();
			}

			// update for next frame
			lastInputReaction.Clear();
			lastInputReaction.UnionWith(activeInputReaction);
		}

		/// <summary>
		/// Gaze click usually confirm by key down -> up, but you can use some action to trigger it. 
		/// This confirm check was designed for the extra trigger action. But this would
		/// cause two confirm trigger if input button is overlapped, that why we don't enable this 
		/// function for default.
		/// </summary>
		private void Update_ConfirmClickDetection() {
			if (!enableExtraConfirmClick || !enableGazeDelayClick) {
				return;
			}

			if (Input.GetButtonUp("Fire1")) {
				GazeClickConfirm();
			} else if (Input.GetMouseButtonUp(0)) {
				GazeClickConfirm();
			}
		}

		/// <summary>
		/// Enable gaze click and protection. The enable is change to false by key down/hold, 
		/// and turn to true when hit another gazeable reaction.
		/// </summary>
		/// <param name="shouldEnable">If true, you can key down to trigger a click confirm event.</param>
		public void SetEnableGazeClick(bool shouldEnable) {
			enableGazeDelayClick = shouldEnable;
			SetGazeClickable(false);

			if (shouldEnable) {
				SetGazeClickable(shouldEnable);
			}
		}

		/// <summary>
		/// Gaze clicking require to keep the view pointing to same object(reaction) for a period of 
		/// time. The example scene is using spacebar as select key. To make it more corrected, you
		/// have to use KeyInputReaction to bind that. We can only use a basic way to set the default
		/// one to "fire1". This function here is for debug or temp usage, not a formal way.
		/// </summary>
		/// <param name="shouldEnable"></param>
		public void SetEnableGazeClickDefaultConfirmButton(bool shouldEnable) {
			enableExtraConfirmClick = shouldEnable;
		} //SetEnableGazeClickDefaultConfirmButton()

		/// <summary>
		/// Bind the gaze down/up to the key reaction. Usually are space key or mouse button.
		/// </summary>
		/// <param name="keyInputReact">Listen to the confirm(spacebar/mouse-left) keydown event.</param>
		public void SetConfirmButtonClick(KeyInputReaction keyInputReact) {
			keyInputReact.AddKeyDownUpEvent("Confirm", GazeInputDownUp);
		}

		/// <summary>
		/// Unbind the gaze down/up from the key reaction. Usually are space key or mouse button.
		/// </summary>
		/// <param name="keyInputReact">Stop listening to the confirm(spacebar/mouse-left) keydown event.</param>
		public void RemoveConfirmButtonClick(KeyInputReaction keyInputReact) {
			keyInputReact.RemoveKeyDownUpEvent("Confirm", GazeInputDownUp);
		}

		/// <summary>
		/// This rotation is required before any gaze clicking, to avoid the confirm event accidently
		/// triggerred when changing angle of a viewring hmd.
		/// </summary>
		/// <param name="isOn"></param>
		private void SetGazeClickable(bool isOn) {
			if (isOn && enableGazeClickProtection) {
				StartCoroutine(EnableGazeClick_Delay());
			} else {
				gazeDelayClickable = isOn;
			}
		}

		private IEnumerator EnableGazeClick_Delay() {
			var deltaAngle = 0f;
			var lastDir = transform.forward;

			do {
				yield return null;
				deltaAngle += Vector3.Angle(lastDir, transform.forward);
				lastDir = transform.forward;
			}
			while (deltaAngle < GAZE_THREADSHOLD_DEGREE);

			gazeDelayClickable = true;
		}
		private void GazeInputDownUp(bool isDown) {
			if (cursor != null) {
				if (isDown) {
					cursor.CursorDown();
				} else {
					cursor.CursorUp();
				}
			}
			if (activeTopReaction != null) {
				if (isDown) {
					activeTopReaction.RayDown();
				} else {
					activeTopReaction.RayUp();
				}
			}

			isGazeInputDown = isDown;

			// gaze click
			if (!isDown) {
				// key up was triggerred by click, not gazeing.
				if (!isGazeInputDown_TopSwitched) {
					GazeClickConfirm();
				} else {
					isGazeInputDown_TopSwitched = false;
				}
			}
		}

		/// <summary>
		/// To avoid step on toy, try to clean up the latest active reaction before trigger the confirm event.
		/// </summary>
		private void GazeClickConfirm() {
			if (activeTopReaction != null) {
				activeTopReaction.Confirm();

				// gaze flag will be disable after click event triggerred
				if (enableGazeDelayClick && isActiveAndEnabled) {
					if (cursor != null) {
						cursor.CursorExit(activeTopReaction.gameObject);
					}

					if (enableGazeClickProtection) {
						SetGazeClickable(false);
						SetGazeClickable(true);
					}
				}
			}
		}
		public string GetStatusInfo() {
			if (activeTopReaction != null) {
				return "activeTopReaction= " + activeTopReaction.gameObject.name;
			} else {
				return "activeTopReaction= null";
			}
		}
		[ContextMenu("Debug_PrintStatus")]
		private void Debug_Print() {
			Debug.LogWarning(GetStatusInfo());
		}
	}
}
