/*
 * Forwards raw screen click positions and drag deltas to two Vector2 events that can be assigned
 * in the Inspector. AutoBind hands this reaction to the IInputSource component on the input
 * source.
 */
using System;
using UnityEngine.Events;
using UnityEngine;

namespace GalvaRio.CustomInput {
	public class RawScreenInputReaction : InputReaction {
		[Serializable] public class Vector2Event : UnityEvent<Vector2> { }
		public Vector2Event onRawClickEvent;
		public Vector2Event onRawDragEvent;

		public void RawClick(Vector2 clickPosition) {
			onRawClickEvent.Invoke(clickPosition);
		}
		public void RawDrag(Vector2 dragDeltaPosition) {
			onRawDragEvent.Invoke(dragDeltaPosition);
		}
		protected override void AutoBind(GameObject inputSource) {
			base.AutoBind(inputSource);

			inputSource.GetComponent<IInputSource<RawScreenInputReaction>>().BindReaction(this);
		}
	}
}
