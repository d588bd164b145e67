using System.Linq;
using System.Collections.Generic;
using System;
using UnityEngine.Events;
using UnityEngine;

namespace GalvaRio.CustomInput {
	/// <summary>
	/// To make your script listen onto ray input reaction,
	/// you need to add this script AND a collider to your ray-hittable object.
	/// Of course your script need to bind with RayInputDevice. Usually all of
	/// this is already setup in the shared.prefabs. So you can check how it works
	/// by simply put those objects into your scene.
	/// </summary>
	[RequireComponent(typeof(Collider))]
	public class RayInputReaction : InputReaction {
		[Serializable] public class UnityRayStayEvent : UnityEvent<Vector3> { }

		public bool blockRay = false;
		public bool highPriority = false;
		public bool lowPriority = false;
		
		public bool gazeDelayClickConfirm = false;
		public bool gazeDelayClickConfirmUseCustomTime = false;
		[Range(500, 10000)] public int gazeDelayClickConfirmCustomTimeMS = 2000;

		[Space(10)]
		public UnityEvent onRayInEvent;
		public UnityEvent onRayOutEvent;
		public UnityRayStayEvent onRayStayEvent;
		public UnityEvent onRayDownEvent;
		public UnityEvent onRayUpEvent;

		public UnityEvent onConfirmEvent;

		#region DEBUG
		private List<int> activeRayList = new List<int>();
		private int activeRayCount {
			get {
				return activeRayList.Count;
			}
		}
		[Header("Debug")]
		public List<int> debugActiveRayList = new List<int>();
		#endregion DEBUG

		protected override void Awake() {
			base.Awake();

			if (highPriority && lowPriority) {
				Debug.LogErrorFormat("RayInputReaction.Awake() this object have both high and low priority. name={0}", gameObject.name);
			}
		}
		private void OnDisable() {
			activeRayList.Clear();
		}
		private void OnEnable() {
			activeRayList.Clear();
		}

		public void RayIn(int deviceId) {
			activeRayList.Add(deviceId);
			onRayInEvent.Invoke();
		}
		public void RayOut(int deviceId) {
			activeRayList.Remove(deviceId);

			if (activeRayCount == 0) {
				onRayUpEvent.Invoke();
				onRayOutEvent.Invoke();
			}
		}
		public void RayStay(int deviceId, Vector3 stayPosition) {
			if (activeRayList.Count > 0) {
				// last input device
				if (activeRayList.Last() == deviceId) {
					onRayStayEvent.Invoke(stayPosition);
				}
			}
		}
		public void RayDown() {
			onRayDownEvent.Invoke();
		}
		public void RayUp() {
			onRayUpEvent.Invoke();
		}
		public void Confirm() {
			onConfirmEvent.Invoke();
		}
		private void Update() {
			// update active ray list
			debugActiveRayList.Clear();
			debugActiveRayList.AddRange(activeRayList);
		}
	}
}
