using global::GalvaRio.CustomInput;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.StandIn;
using Xunit;

namespace Program.Tests.GalvaRio
{
    public class InputTests : GalvaRioTestBase
    {
        private RayInputReaction Target(string name, out Collider collider)
        {
            var go = new GameObject(name);
            go.transform.position = new Vector3(0, 0, 5);
            collider = go.AddComponent<BoxCollider>();
            var reaction = go.AddComponent<RayInputReaction>();
            // Each event is created only if it is still null, so an event the component already
            // has is kept and listeners added later reach it.
            reaction.onRayInEvent = reaction.onRayInEvent ?? new UnityEvent();
            reaction.onRayOutEvent = reaction.onRayOutEvent ?? new UnityEvent();
            reaction.onRayStayEvent = reaction.onRayStayEvent ?? new RayInputReaction.UnityRayStayEvent();
            reaction.onRayDownEvent = reaction.onRayDownEvent ?? new UnityEvent();
            reaction.onRayUpEvent = reaction.onRayUpEvent ?? new UnityEvent();
            reaction.onConfirmEvent = reaction.onConfirmEvent ?? new UnityEvent();
            return reaction;
        }

        private RayInputDevice Device()
        {
            var device = new GameObject("camera").AddComponent<RayInputDevice>();
            // A mask of -1 has every bit set, so no layer is filtered out and the ray can hit the
            // target.
            SetField(device, "includedLayers", (LayerMask)(-1));
            return device;
        }

        [Fact]
        public void RayInput_GazeEntersAndLeaves()
        {
            RayInputDevice device = Device();
            RayInputReaction reaction = Target("hotspot", out Collider collider);
            int rayIn = 0, rayOut = 0;
            reaction.onRayInEvent.AddListener(() => rayIn++);
            reaction.onRayOutEvent.AddListener(() => rayOut++);

            Host.gazeTarget = collider;
            Host.Step();
            Host.Step();
            // Two steps on the same target give one entry: entering fires once, and staying does
            // not fire it again.
            Assert.Equal(1, rayIn);

            // disabled and enabled again while still pointing at it: the reaction is left and entered again
            device.enabled = false;
            // Disabling the device raises the ray-out event at once, without a Step.
            Assert.Equal(1, rayOut);
            device.enabled = true;
            Host.Step();
            // After re-enabling, the next Step enters again because the gaze still points at the
            // collider.
            Assert.Equal(2, rayIn);

            Host.gazeTarget = null;
            Host.Step();
            Assert.Equal(2, rayOut);
        }

        [Fact]
        public void ScreenInput_ClickAndDragReachTheBoundReaction()
        {
            var device = new GameObject("screen").AddComponent<ScreenInputDevice>();
            // The edge values set here are why the last press near the bottom below is expected to
            // produce no click.
            device.SetScreenEdge(0.1f, 0.2f);
            var reactionObject = new GameObject("view");
            reactionObject.SetActive(false);
            var reaction = reactionObject.AddComponent<RawScreenInputReaction>();
            reaction.onRawClickEvent = new RawScreenInputReaction.Vector2Event();
            reaction.onRawDragEvent = new RawScreenInputReaction.Vector2Event();
            SetField(reaction, "inputSourceList", new System.Collections.Generic.List<GameObject> { device.gameObject });
            // Activated only after inputSourceList is set, so the reaction is enabled with its
            // source device already in place.
            reactionObject.SetActive(true);
            var clicks = new System.Collections.Generic.List<Vector2>();
            var drags = new System.Collections.Generic.List<Vector2>();
            reaction.onRawClickEvent.AddListener(clicks.Add);
            reaction.onRawDragEvent.AddListener(drags.Add);

            Host.SetMousePosition(new Vector3(960, 540, 0));
            Host.SetMouseButton(0, true);
            Host.Step();
            Host.SetMouseButton(0, false);
            Host.Step();
            // A press and release at the same position gives one click at that position.
            Assert.Equal(new[] { new Vector2(960, 540) }, clicks);

            Host.SetMouseButton(0, true);
            Host.Step();
            Host.SetMousePosition(new Vector3(1060, 540, 0));
            Host.Step();
            Host.SetMouseButton(0, false);
            Host.Step();
            // Pressing at x = 960, moving to 1060 and releasing gives one drag with the delta
            // (100, 0) and no extra click.
            Assert.Equal(new[] { new Vector2(100, 0) }, drags);
            Assert.Single(clicks);

            Host.SetMousePosition(new Vector3(960, 1000, 0));
            Host.SetMouseButton(0, true);
            Host.Step();
            Host.SetMouseButton(0, false);
            Host.Step();
            // A press and release at y = 1000 is expected to be dropped because of the screen edge
            // set earlier, so the click count stays at one.
            Assert.Single(clicks);
        }
    }
}
