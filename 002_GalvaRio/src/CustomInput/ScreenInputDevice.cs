/*
 * Screen (mouse or touch) input device for the non-VR view. A press that starts inside the screen
 * area left by the edges sends drag deltas while it moves, and a click at release when it moved
 * less than CLICK_MAX_MOVE_PIXEL, to the bound RawScreenInputReactions.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GalvaRio.CustomInput {
	public class ScreenInputDevice : InputDevice, IInputSource<RawScreenInputReaction> {
		private const float CLICK_MAX_MOVE_PIXEL = 10f;

		private HashSet<RawScreenInputReaction> bindedReactionSet = new HashSet<RawScreenInputReaction>();
		private Rect validArea = new Rect(0f, 0f, 1f, 1f);
		private bool isPressing = false;
		private Vector2 pressPosition;
		private Vector2 lastPosition;

		/// <summary>
		/// Presses starting within these fractions of the screen width (left and right) and height
		/// (top and bottom) are ignored.
		/// </summary>
		public void SetScreenEdge(float horizontalEdge, float verticalEdge) {
			validArea = Rect.MinMaxRect(horizontalEdge, verticalEdge, 1f - horizontalEdge, 1f - verticalEdge);
		}

		public void BindReaction(RawScreenInputReaction reaction) {
			BindReactionBase(reaction);
		}

		public void UnbindReaction(RawScreenInputReaction reaction) {
			UnbindReactionBase(reaction);
		}

		protected override HashSet<T> GetBindedReactionSet<T>() {
			return bindedReactionSet as HashSet<T>;
		}

		protected override void ClearAllReaction() {
			ClearBindedReaction<RawScreenInputReaction>();
		}

		protected override void RefreshAllReaction() {
			RefreshBindedReaction<RawScreenInputReaction>();
		}

		private void Update() {
			Vector2 position = Input.mousePosition;
			if (Input.GetMouseButtonDown(0)) {
				isPressing = Screen.width > 0 && Screen.height > 0
					&& validArea.Contains(new Vector2(position.x / Screen.width, position.y / Screen.height));
				pressPosition = lastPosition = position;
			} else if (isPressing && position != lastPosition) {
				foreach (RawScreenInputReaction reaction in ActiveReactions()) {
					reaction.RawDrag(position - lastPosition);
				}
				lastPosition = position;
			}

			if (isPressing && Input.GetMouseButtonUp(0)) {
				isPressing = false;
				if ((position - pressPosition).magnitude < CLICK_MAX_MOVE_PIXEL) {
					foreach (RawScreenInputReaction reaction in ActiveReactions()) {
						reaction.RawClick(position);
					}
				}
			}
		}

		private RawScreenInputReaction[] ActiveReactions() {
			return bindedReactionSet.Where(x => x != null && x.isActiveAndEnabled).ToArray();
		}
	}
}
