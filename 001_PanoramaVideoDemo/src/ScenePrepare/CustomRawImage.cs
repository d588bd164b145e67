/*
 * A RawImage subclass that adds no members of its own.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PanoramaVideoDemo.ScenePrepare
{
    public class CustomRawImage : RawImage
    {
    }
}
