/*
 * Ray casting for the ray input device: collects the active RayInputReactions along a ray and picks
 * the top one. Hits are taken nearest first; a high-priority reaction beats a normal one, a
 * low-priority one is only taken when nothing else is hit, and a reaction with blockRay hides
 * everything behind it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GalvaRio.CustomInput {
	public static class InputUtility {
		public static void GetRaycastResult(Ray ray, float rayLength, LayerMask includedLayers,
			ref HashSet<RayInputReaction> activeReactionSet, out RayInputReaction topReaction, out Vector3 topPoint,
			bool showDebugRay = false) {
			activeReactionSet.Clear();
			topReaction = null;
			topPoint = default;
			RayInputReaction lowReaction = null;
			Vector3 lowPoint = default;

			RaycastHit[] hits = Physics.RaycastAll(ray, rayLength, includedLayers);
			Array.Sort(hits, (a, b) => a.distance.CompareTo(b.distance));

			foreach (RaycastHit hit in hits) {
				RayInputReaction reaction = hit.collider.GetComponent<RayInputReaction>();
				if (reaction == null || !reaction.isActiveAndEnabled) {
					continue;
				}
				activeReactionSet.Add(reaction);

				if (reaction.lowPriority) {
					if (lowReaction == null) {
						lowReaction = reaction;
						lowPoint = hit.point;
					}
				} else if (topReaction == null || (reaction.highPriority && !topReaction.highPriority)) {
					topReaction = reaction;
					topPoint = hit.point;
				}

				if (reaction.blockRay) {
					break;
				}
			}

			if (topReaction == null && lowReaction != null) {
				topReaction = lowReaction;
				topPoint = lowPoint;
			}

			if (showDebugRay) {
				Debug.DrawRay(ray.origin, ray.direction * rayLength, topReaction != null ? Color.green : Color.red);
			}
		}
	}
}
