/*
 * Tests for three parts of GalvaRio: the keyed object pool, the corner-cutting mesh effect on a UI
 * image, and the string, list and vector helpers. The pool test parks one object under a shared
 * parent, then hands it back by key to a new parent. The mesh test builds a 100 by 40 rect and
 * checks the generated vertices. The helper tests pin edge cases such as blank path parts, bad
 * colour strings and out-of-range mapping.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using global::GalvaRio;
using global::GalvaRio.UI.Effect;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests.GalvaRio
{
    public class UiAndUtilityTests : GalvaRioTestBase
    {
        [Fact]
        public void ObjectPool_ParksAndHandsBackByKey()
        {
            var parent = new GameObject("pool").transform;
            var target = new GameObject("target").transform;
            ObjectPoolSystem.SetPoolingParent(parent);
            var item = new GameObject("item");
            item.AddComponent<TestContext>();

            // Parking deactivates the item and moves it under the pooling parent, while a key that
            // was never used yields null.
            ObjectPoolSystem.AddToPooling("card", item);
            Assert.False(item.activeSelf);
            Assert.Same(parent, item.transform.parent);
            Assert.Null(ObjectPoolSystem.RetrieveFromPooling("other", target, Vector3.zero));

            // Retrieval reactivates the item, moves it under the target and sets its local
            // position; asking again for the same key then yields null, so one parked item is
            // handed back once.
            var back = ObjectPoolSystem.RetrieveFromPooling<TestContext>("card", target, new Vector3(1, 2, 3));
            Assert.Same(item, back.gameObject);
            Assert.True(item.activeSelf);
            Assert.Same(target, item.transform.parent);
            Assert.Equal(new Vector3(1, 2, 3), item.transform.localPosition);
            Assert.Null(ObjectPoolSystem.RetrieveFromPooling("card", target, Vector3.zero));
            // The pool is reached through static calls, so clearing it keeps parked items from
            // reaching other tests.
            ObjectPoolSystem.ClearObjectPooling();
        }

        [Fact]
        public void CornerCutEffect_RoundsEveryCornerInsideTheRect()
        {
            var go = new GameObject("box");
            var image = go.AddComponent<Image>();
            // With the default centred pivot the rect spans -50..50 in x and -20..20 in y, which
            // the bounds checks below rely on.
            image.rectTransform.sizeDelta = new Vector2(100, 40);
            var effect = go.AddComponent<CornerCutEffect>();
            effect.roundQuality = 2;
            var vh = new VertexHelper();

            effect.ModifyMesh(vh);

            // middle band 4 + bottom and top strips 4 each + four quarter rounds of 4
            Assert.Equal(28, vh.currentVertCount);
            var positions = new List<Vector3>();
            var vertex = new UIVertex();
            for (int i = 0; i < vh.currentVertCount; i++) { vh.PopulateUIVertex(ref vertex, i); positions.Add(vertex.position); }
            // A small tolerance allows for float rounding on vertices that lie on the edges.
            Assert.All(positions, p => Assert.True(p.x >= -50.001f && p.x <= 50.001f && p.y >= -20.001f && p.y <= 20.001f));
            // No vertex sits near any of the four sharp corners, so every corner has been cut.
            Assert.DoesNotContain(positions, p => Mathf.Abs(p.x) > 49.9f && Mathf.Abs(p.y) > 19.9f);
            // Pins where the top edge starts: 16 units in from the left side at -50.
            Assert.Contains(positions, p => p.x == -34f && p.y == 20f);
        }

        [Fact]
        public void Utilities_JoinCheckParseShuffleMap()
        {
            // Padding is trimmed from parts, and null or empty parts are skipped.
            Assert.Equal(Path.Combine("a", "b", "c"), GalvaRioUtility.PathCombiner("a", " b ", null, "", "c"));
            // Outer slashes are stripped and the parts are joined with forward slashes, whatever
            // the platform separator.
            Assert.Equal("Assets/UI/x.png", GalvaRioUtility.UnityPathCombiner("/Assets/", "UI/", "/x.png"));
            Assert.True(GalvaRioUtility.IsUrlValid("http://127.0.0.1/media/a.mp4"));
            Assert.False(GalvaRioUtility.IsUrlValid("http://"));
            Assert.False(GalvaRioUtility.IsUrlValid("0"));
            Assert.True(GalvaRioUtility.IsEmailStringValid("someone@example.org"));
            Assert.False(GalvaRioUtility.IsEmailStringValid("someone@example"));
            Assert.Equal(new Color(1, 0, 0, 1), "#FF0000".ParseHtmlString());
            // A string that cannot be parsed gives transparent black.
            Assert.Equal(new Color(0, 0, 0, 0), "not a colour".ParseHtmlString());

            var list = Enumerable.Range(0, 50).ToList();
            GalvaRioUtility.RandomizeList(list);
            // Sorting checks that shuffling kept exactly the same 50 elements.
            Assert.Equal(Enumerable.Range(0, 50), list.OrderBy(x => x));

            // 5 is halfway through 0..10 and maps to 150; 12 lies past the end and clamps to 200;
            // with the source range reversed, 12 clamps to 100.
            Assert.Equal(150f, 5f.Mapping(0, 10, 100, 200));
            Assert.Equal(200f, 12f.Mapping(0, 10, 100, 200));
            Assert.Equal(100f, 12f.Mapping(10, 0, 100, 200));
            Assert.Equal(new Vector3(1, 9, 3), new Vector3(1, 2, 3).SetOneValue(MethodExtend.CoordinateAxis.y, 9));
        }
    }
}
