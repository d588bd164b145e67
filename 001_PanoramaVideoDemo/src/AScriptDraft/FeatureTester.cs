/*
 * Test component that, on start, streams a fixed image URL into the assigned image box panel and
 * starts loading another image into the menu item image, skipping whichever field is unassigned.
 * Every frame it drives the VR system manager's update.
 */
using UnityEngine;

using PanoramaVideoDemo.MediaInteractive.BasicElement;

using GalvaRio;
using GalvaRio.Network;

using PanoramaVideoDemo.VRSystem;

namespace PanoramaVideoDemo.AScriptDraft
{
    /// <summary>
    /// Test a feature without parking to much code on existing script
    /// </summary>
    public class FeatureTester : MonoBehaviour
    {
        public ImageBoxMeshPanel imageBoxTest;

        public StreamerMeshImage menuItemImageTest;

        // Use this for initialization
        void Awake()
        {
        }

        // Use this for initialization
        void Start()
        {
            if (imageBoxTest != null)
            {
                imageBoxTest.StreamImageFromUrl("https://media.example/demo/media-67-raw.jpg", null, null, null, this);
            }


            if (menuItemImageTest != null)
            {
                menuItemImageTest.StartRetrieveImage("https://media.example/demo/media-151-raw.jpg"
                    , null
                    , null
                    , null
                    );
            }
        }

        // Update is called once per frame
        void Update()
        {
            // The VR system manager is updated from this component once per frame.
            VRSystemManager.Update();
        }
    }
}
