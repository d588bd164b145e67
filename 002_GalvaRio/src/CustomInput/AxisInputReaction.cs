/*
 * Keeps per-action listener lists for axis input, keyed by action name: one event carries a float
 * value and the other takes no arguments. The Add methods create an action's event on first use
 * and then attach the listener. AxisValueChanged and AxisActionTrigger fire those events. AutoBind
 * hands this reaction to the IInputSource component found on the input source object.
 */
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine;

namespace GalvaRio.CustomInput {
	public class AxisInputReaction : InputReaction {
		public class AxisValueChangeEvent : UnityEvent<float> { }

		protected Dictionary<string, UnityEvent<float>> axisValueChangedEventDict = new Dictionary<string, UnityEvent<float>>();
		protected Dictionary<string, UnityEvent> axisActionEventDict = new Dictionary<string, UnityEvent>();

		public void AddAxisValueChangeEvent(string actionName, UnityAction<float> axisChangeAction) {
			if (!axisValueChangedEventDict.ContainsKey(actionName)) {
				axisValueChangedEventDict.Add(actionName, new AxisValueChangeEvent());
			}

			axisValueChangedEventDict[actionName].AddListener(axisChangeAction);
		}
		public void AddAxisActionEvent(string actionName, UnityAction axisAction) {
			if (!axisActionEventDict.ContainsKey(actionName)) {
				axisActionEventDict.Add(actionName, new UnityEvent());
			}

			axisActionEventDict[actionName].AddListener(axisAction);
		}
		/// <summary>
		/// The Remove methods index the dictionary directly, so an action name that was never added
		/// throws KeyNotFoundException instead of being ignored.
		/// </summary>
		public void RemoveAxisValueChangedEvent(string actionName, UnityAction<float> axisChangeAction) {
			axisValueChangedEventDict[actionName].RemoveListener(axisChangeAction);
		}
		public void RemoveAxisActionEvent(string actionName, UnityAction axisAction) {
			axisActionEventDict[actionName].RemoveListener(axisAction);
		}
		/// <summary>
		/// An unknown action name is skipped, so firing before any listener is added does nothing.
		/// </summary>
		public void AxisValueChanged(string actionName, float newValue) {
			if (axisValueChangedEventDict.ContainsKey(actionName)) {
				if (axisValueChangedEventDict[actionName] != null) {
					axisValueChangedEventDict[actionName].Invoke(newValue);
				}
			}
		}
		public void AxisActionTrigger(string actionName) {
			if (axisActionEventDict.ContainsKey(actionName)) {
				if (axisActionEventDict[actionName] != null) {
					axisActionEventDict[actionName].Invoke();
				}
			}
		}
		protected override void AutoBind(GameObject inputSource) {
			base.AutoBind(inputSource);

			inputSource.GetComponent<IInputSource<AxisInputReaction>>().BindReaction(this);
		}
	}
}
