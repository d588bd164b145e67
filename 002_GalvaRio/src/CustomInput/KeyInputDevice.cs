/*
 * Key input device: the source KeyInputReactions bind to.
 */
using System.Collections.Generic;

namespace GalvaRio.CustomInput {
	public class KeyInputDevice : InputDevice, IInputSource<KeyInputReaction> {
		private HashSet<KeyInputReaction> bindedReactionSet = new HashSet<KeyInputReaction>();

		public void BindReaction(KeyInputReaction reaction) {
			BindReactionBase(reaction);
		}

		public void UnbindReaction(KeyInputReaction reaction) {
			UnbindReactionBase(reaction);
		}

		/// <summary>
		/// The as-cast gives the set only when T is exactly KeyInputReaction; HashSet&lt;T&gt; is
		/// invariant, so any other T, even a base type of KeyInputReaction, gets null.
		/// </summary>
		protected override HashSet<T> GetBindedReactionSet<T>() {
			return bindedReactionSet as HashSet<T>;
		}

		protected override void ClearAllReaction() {
			ClearBindedReaction<KeyInputReaction>();
		}

		protected override void RefreshAllReaction() {
			RefreshBindedReaction<KeyInputReaction>();
		}
	}
}
