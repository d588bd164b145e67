/*
 * Bends a TextMeshPro text in depth. Each visible character is pushed along Z by a curve sampled
 * at its horizontal position across the text bounds, then turned about Y to follow the slope of
 * that curve. A coroutine started in Start regenerates the mesh, rewrites the vertex positions and
 * uploads them, repeating every 0.025 seconds; frames where nothing relevant changed are skipped.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using TMPro;

public class TMPVertexCurveZ : MonoBehaviour
{
    private TextMeshPro m_TextComponent;

    /// <summary>
    /// Sampled with t running from 0 at the left edge of the text to 1 at the right; the default
    /// gives two bumps of height 2 at the quarter points, multiplied by CurveScale.
    /// </summary>
    public AnimationCurve VertexCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.25f, 2), new Keyframe(0.5f, 0), new Keyframe(0.75f, 2), new Keyframe(1, 0));
    public float CurveScale = 1.0f;

    void Awake()
    {
        m_TextComponent = gameObject.GetComponent<TextMeshPro>();
    }

    void Start()
    {
        StartCoroutine(AnimateVertexPositionsWarp(m_TextComponent));
    }

    /// <summary>
    /// Copies the keys into a new curve, so later edits to VertexCurve can be compared against this
    /// snapshot.
    /// </summary>
    AnimationCurve CopyAnimationCurve(AnimationCurve curve)
    {
        return new AnimationCurve { keys = curve.keys }; ;
    }

    IEnumerator AnimateVertexPositionsWarp(TextMeshPro textComponent)
    {
        // Clamping holds samples outside 0 to 1 at the end key values.
        VertexCurve.preWrapMode = WrapMode.Clamp;
        VertexCurve.postWrapMode = WrapMode.Clamp;

        textComponent.ForceMeshUpdate();
        textComponent.havePropertiesChanged = true; // Need to force the text object to be generated so we have mesh data to work with.

        float old_CurveScale = CurveScale;
        AnimationCurve old_curve = CopyAnimationCurve(VertexCurve);

        while (true)
        {
            // Skipped while the text is unchanged; of the curve, only CurveScale and the second key's value are compared against the snapshot.
            if (!textComponent.havePropertiesChanged && old_CurveScale == CurveScale && old_curve[1].value == VertexCurve[1].value)
            {
                yield return null;
                continue;
            }

            old_CurveScale = CurveScale;
            old_curve = CopyAnimationCurve(VertexCurve);

            // Rendering is switched off before regenerating, so the flat mesh is not pushed out;
            // the bent vertices are uploaded by hand below.
            textComponent.renderMode = TextRenderFlags.DontRender;
            textComponent.ForceMeshUpdate(); // Generate the mesh and populate the textInfo with data we can use and manipulate.

            TMP_TextInfo textInfo = textComponent.textInfo;
            int characterCount = textInfo.characterCount;

            if (characterCount == 0)
            {
                yield return null;
                continue;
            }

            // Vertices are edited in place in this array and uploaded to the mesh at the end.
            Vector3[] vertexPositions = textInfo.meshInfo[0].vertices;
            float boundsMinX = textComponent.bounds.min.x;
            float boundsMaxX = textComponent.bounds.max.x;

            for (int i = 0; i < characterCount; i++)
            {
                if (!textInfo.characterInfo[i].isVisible)
                    continue;

                int vertexIndex = textInfo.characterInfo[i].vertexIndex;

                // Get the center of the character
                Vector3 offset = new Vector2((vertexPositions[vertexIndex + 0].x + vertexPositions[vertexIndex + 2].x) / 2, textInfo.characterInfo[i].baseLine);

                vertexPositions[vertexIndex + 0] += -offset;
                vertexPositions[vertexIndex + 1] += -offset;
                vertexPositions[vertexIndex + 2] += -offset;
                vertexPositions[vertexIndex + 3] += -offset;

                // The character center's place across the bounds; for example, bounds from -5 to 5
                // with a center at 0 give t = 0.5.
                float t = (offset.x - boundsMinX) / (boundsMaxX - boundsMinX);

                // Sampling a tiny step further gives the direction of the curve at t.
                float t1 = t + 0.0001f;

                float value = VertexCurve.Evaluate(t) * CurveScale;
                float value2 = VertexCurve.Evaluate(t1) * CurveScale;
                Vector3 p0 = new Vector3(1f, 0f, 0f);
                Vector3 p01curve = new Vector3((t1 * (boundsMaxX - boundsMinX)) + boundsMinX, value2) - new Vector3(offset.x, value);
                // The angle between the X axis and that step along the curve sets how far the
                // character is turned about Y.
                float _angle = Mathf.Acos(Vector3.Dot(p0, p01curve.normalized)) * Mathf.Rad2Deg;
                Vector3 _cross = Vector3.Cross(p0, p01curve);
                float yawAng = _cross.z < 0 ? _angle : 360 - _angle;

                // The curve value becomes the Z offset and the turn becomes a yaw, both applied to
                // the four corners about the baseline center.
                Matrix4x4 matrix = Matrix4x4.TRS(new Vector3(0f, 0f, value), Quaternion.Euler(0, yawAng, 0), Vector3.one);

                vertexPositions[vertexIndex + 0] = matrix.MultiplyPoint3x4(vertexPositions[vertexIndex + 0]);
                vertexPositions[vertexIndex + 1] = matrix.MultiplyPoint3x4(vertexPositions[vertexIndex + 1]);
                vertexPositions[vertexIndex + 2] = matrix.MultiplyPoint3x4(vertexPositions[vertexIndex + 2]);
                vertexPositions[vertexIndex + 3] = matrix.MultiplyPoint3x4(vertexPositions[vertexIndex + 3]);

                vertexPositions[vertexIndex + 0] += offset;
                vertexPositions[vertexIndex + 1] += offset;
                vertexPositions[vertexIndex + 2] += offset;
                vertexPositions[vertexIndex + 3] += offset;
            }

            // Upload the mesh with the revised information
            textComponent.mesh.vertices = vertexPositions;
            // UVs and colors are uploaded along with the vertices, from the same text info.
            textComponent.mesh.uv = textInfo.meshInfo[0].uvs0;
            textComponent.mesh.uv2 = textInfo.meshInfo[0].uvs2;
            textComponent.mesh.colors32 = textInfo.meshInfo[0].colors32;

            // Waiting 0.025 seconds limits rebuilds to about 40 per second.
            yield return new WaitForSeconds(0.025f);
        }
    }
}
