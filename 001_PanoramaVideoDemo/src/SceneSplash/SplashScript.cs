/*
 * Runs the splash sequence and then loads the first real scene. Start shows or hides the overlay
 * canvas for the active XR system, sets up the cache, data container and localisation, waits for
 * appStartTest when one is assigned, and adds a 2.5 second pause only on the first splash of the
 * process. Then it loads either the project library or the prepare scene, depending on
 * enableMultiHub.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.UI;
using GalvaRio.Network;
using GalvaRio;
using PanoramaVideoDemo.VRSystem;

namespace PanoramaVideoDemo.SceneSplash
{
	public class SplashScript : MonoBehaviour
    {
        [SerializeField]
        private AppStartTest appStartTest;

        [SerializeField]
        private GameObject overlayCanvasGO;

        [SerializeField]
        private DefaultSphereTextureSetter textureSetter;

        [SerializeField]
        private Texture2D multiHubSphereTexture;

        [SerializeField]
        private Texture2D splashTexture;

        /// <summary>
        /// Static, so it outlives this scene: when the splash is shown again, the 2.5 second pause
        /// is skipped.
        /// </summary>
        private static bool waited = false;

        void Awake()
        {
        }

        void PreLaunchCall()
        {
            CacheManager.CallForInstance();

            DataContainer.instance.CallForInstance();
            // Initial Data
            LocalizeReader.GetString("Language_Name");
        }

        IEnumerator Start()
        {
            InitialSetSplashCanvas();

            yield return null;
            PreLaunchCall();

            // wait for appStart
            if (appStartTest != null)
                yield return new WaitUntil(() => appStartTest.appCanStart);

            yield return null;
            if (!waited)
            {
                yield return new WaitForSeconds(2.5f);
                waited = true;
            }

            yield return null;
            StartTheApp();
        }

        private void InitialSetSplashCanvas()
        {
            // The overlay is shown for non-VR, for Cardboard under GoogleVR and for any system not
            // listed; it is hidden for Oculus, OpenVR, PicoVR and other GoogleVR headsets.
            switch (VRSystemManager.xrSystem)
            {
                case XRSystemType.NoneVR:
                    overlayCanvasGO.SetActive(true);
                    break;
                case XRSystemType.GoogleVR:
                    if (VRSystemManager.xrHeadDevice != XRHeadDeviceType.Cardboard)
                        overlayCanvasGO.SetActive(false);
                    else
                        overlayCanvasGO.SetActive(true);
                    break;
                case XRSystemType.Oculus:
                case XRSystemType.OpenVR:
                    overlayCanvasGO.SetActive(false);
                    break;
                case XRSystemType.PicoVR:
                    overlayCanvasGO.SetActive(false);
                    break;
                default:
                    overlayCanvasGO.SetActive(true);
                    break;
            }
        }

        private void StartTheApp()
        {
            // The prepare scene loads asynchronously and the project library loads synchronously;
            // either load replaces the splash scene.
            if (!DataContainer.instance.enableMultiHub)
            {
                SceneManager.LoadSceneAsync("10Prepare", LoadSceneMode.Single);
            }
            else
            {
                SceneManager.LoadScene("05ProjectLibrary");
            }
        }
    }
}
