/*
 * Base of the input devices. Each device has its own id and keeps sets of bound reactions, one per
 * reaction type, handed out by GetBindedReactionSet.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GalvaRio.CustomInput {
	public abstract class InputDevice : MonoBehaviour {
		private static int lastDeviceID = 0;

		protected int deviceID { get; private set; }

		protected virtual void Awake() {
			deviceID = ++lastDeviceID;
		}

		protected virtual void OnEnable() {
			RefreshAllReaction();
		}

		protected virtual void OnDisable() {
		}

		protected abstract void ClearAllReaction();

		/// <summary>
		/// Drops bound reactions that were destroyed meanwhile.
		/// </summary>
		protected abstract void RefreshAllReaction();

		protected abstract HashSet<T> GetBindedReactionSet<T>() where T : InputReaction;

		protected void BindReactionBase<T>(T reaction) where T : InputReaction {
			HashSet<T> set = GetBindedReactionSet<T>();
			if (set != null && reaction != null) {
				set.Add(reaction);
			}
		}

		protected void UnbindReactionBase<T>(T reaction) where T : InputReaction {
			HashSet<T> set = GetBindedReactionSet<T>();
			if (set != null) {
				set.Remove(reaction);
			}
		}

		protected void ClearBindedReaction<T>() where T : InputReaction {
			HashSet<T> set = GetBindedReactionSet<T>();
			if (set != null) {
				set.Clear();
			}
		}

		protected void RefreshBindedReaction<T>() where T : InputReaction {
			HashSet<T> set = GetBindedReactionSet<T>();
			if (set != null) {
				set.RemoveWhere(x => x == null);
			}
		}
	}
}
