/*
 * Base of the components that react to an input device. Each GameObject listed as an input source
 * is bound in Awake: the subclass finds the matching IInputSource on it and binds itself.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GalvaRio.CustomInput {
	public abstract class InputReaction : MonoBehaviour {
		[SerializeField]
		protected List<GameObject> inputSourceList = new List<GameObject>();

		protected virtual void Awake() {
			foreach (GameObject inputSource in inputSourceList) {
				if (inputSource != null) {
					AutoBind(inputSource);
				}
			}
		}

		protected virtual void AutoBind(GameObject inputSource) {
		}
	}
}
