using System.Linq;
using System.Collections.Generic;
using System;
using UnityEngine.Events;
using UnityEngine;

namespace GalvaRio.CustomInput {
	/// <summary>
	/// The most basic input reaction. In stead of using shared reaction script (Unity Events),
	/// which may require many same events for various objects, you may extened this script
	/// to different objects.
	/// </summary>
	public class KeyInputReaction : InputReaction {
		public class KeyUpDownEvent : UnityEvent<bool> { }

		[SerializeField] protected List<string> keyActionList;
		[SerializeField] protected List<UnityEvent> keyClickEventList;
		[SerializeField] protected List<UnityEvent> keyHoldEventList;

		/// <summary>
		/// down = true, up= false
		/// </summary>
		protected Dictionary<string, KeyUpDownEvent> inputDownUpTriggerReactionDict;
		/// <summary>
		/// click action, with key as the id.
		/// </summary>
		protected Dictionary<string, UnityEvent> inputClickReactionDict;
		/// <summary>
		/// hold action, with key as the id.
		/// </summary>
		protected Dictionary<string, UnityEvent> inputHoldReactionDict;

		protected override void Awake() {
			base.Awake();

			if (keyActionList == null) {
				keyActionList = new List<string>();
			}
			if (keyClickEventList == null) {
				keyClickEventList = new List<UnityEvent>();
			}
			if (keyHoldEventList == null) {
				keyHoldEventList = new List<UnityEvent>();
			}

			// to avoid different count
			if (keyActionList.Count != keyClickEventList.Count ||
			keyActionList.Count != keyHoldEventList.Count ) {
				Debug.LogError("KeyInputReaction.Awake(): list count are not the same. Check the settings.");
			}

			// key down/up action
			inputDownUpTriggerReactionDict = new Dictionary<string, KeyUpDownEvent>();

			// click action
			inputClickReactionDict = new Dictionary<string, UnityEvent>();
			for (int i = 0; i < keyActionList.Count; ++i) {
				if (keyClickEventList.Count > i) {
					inputClickReactionDict.Add(keyActionList[i], keyClickEventList[i]);
				} else {
					inputClickReactionDict.Add(keyActionList[i], new UnityEvent());
				}
			}

			// click hold action
			inputHoldReactionDict = new Dictionary<string, UnityEvent>();
			for (int i = 0; i < keyActionList.Count; ++i) {
				if (keyHoldEventList.Count > i) {
					inputHoldReactionDict.Add(keyActionList[i], keyHoldEventList[i]);
				} else {
					inputHoldReactionDict.Add(keyActionList[i], new UnityEvent());
				}
			}
		}

		/// <summary>
		/// Bind the click event to this script.
		/// </summary>
		/// <param name="actionName">Action name defined in constants(public class).</param>
		/// <param name="clickEvent">Actual function to bind.</param>
		public void AddClickEvent(string actionName, UnityAction clickEvent) {
			if (!inputClickReactionDict.ContainsKey(actionName)) {
				inputClickReactionDict[actionName] = new UnityEvent();
			}
			inputClickReactionDict[actionName].AddListener(clickEvent);
		}
		public void AddKeyDownUpEvent(string actionName, UnityAction<bool> downUpEvent) {
			if (!inputDownUpTriggerReactionDict.ContainsKey(actionName)) {
				inputDownUpTriggerReactionDict[actionName] = new KeyUpDownEvent();
			}
			inputDownUpTriggerReactionDict[actionName].AddListener(downUpEvent);
		}
		public void AddKeyHoldEvent(string actionName, UnityAction holdEvent) {
			if (!inputHoldReactionDict.ContainsKey(actionName)) {
				inputHoldReactionDict[actionName] = new UnityEvent();
			}
			inputHoldReactionDict[actionName].AddListener(holdEvent);
		}
		public void RemoveClickEvent(string actionName, UnityAction clickEvent) {
			inputClickReactionDict[actionName].RemoveListener(clickEvent);
		}
		public void RemoveKeyDownUpEvent(string actionName, UnityAction<bool> downUpEvent) {
			inputDownUpTriggerReactionDict[actionName].RemoveListener(downUpEvent);
		}
		public void RemoveKeyHoldEvent(string actionName, UnityAction holdEvent) {
			inputHoldReactionDict[actionName].RemoveListener(holdEvent);
		}
		protected override void AutoBind(GameObject inputSource) {
			base.AutoBind(inputSource);

			inputSource.GetComponent<IInputSource<KeyInputReaction>>().BindReaction(this);
		}

		#region Input device call those
		// down
		public void KeyDown(string actionName) {
			if (inputDownUpTriggerReactionDict.ContainsKey(actionName)) {
				if (inputDownUpTriggerReactionDict[actionName] != null) {
					inputDownUpTriggerReactionDict[actionName].Invoke(true);
				}
			}
		}
		// up
		public void KeyUp(string actionName) {
			if (inputDownUpTriggerReactionDict.ContainsKey(actionName)) {
				if (inputDownUpTriggerReactionDict[actionName] != null) {
					inputDownUpTriggerReactionDict[actionName].Invoke(false);
				}
			}
		}
		// click
		public void KeyClick(string actionName) {
			if (inputClickReactionDict.ContainsKey(actionName)) {
				if (inputClickReactionDict[actionName] != null) {
					inputClickReactionDict[actionName].Invoke();
				}
			}
		}
		// hold
		public void KeyHold(string actionName) {
			if (inputHoldReactionDict.ContainsKey(actionName)) {
				if (inputHoldReactionDict[actionName] != null) {
					inputHoldReactionDict[actionName].Invoke();
				}
			}
		}
		#endregion
	}
}
