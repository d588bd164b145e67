/*
 * A mono video scene that adds nothing to VideoSceneScriptBase.
 */
using UnityEngine;
using UnityEngine.UI;
using RenderHeads.Media.AVProVideo;

namespace PanoramaVideoDemo.SceneVideo
{
    public class MonoVideoSceneScript : VideoSceneScriptBase
    {

    }
}
