/*
 * Shows at most one error dialog per instance, whose answer either quits the application or
 * restarts the hub.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using PanoramaVideoDemo.UI;
using GalvaRio;
using GalvaRio.Network;

namespace PanoramaVideoDemo.ScenePrepare
{
    public class PrepareSceneDialogProcessor : MonoBehaviour
    {
        bool errorDialogShowed = false;

        // Use this for initialization
        void Start()
        {

        }

        /// <summary>
        /// The flag is never cleared, so every call after the first returns without showing
        /// anything.
        /// </summary>
        public void SpawnErrorDialog(string errorUserMsg, bool showRestart)
        {
            if (errorDialogShowed)
            {
                return;
            }

            PersistantCanvas.ShowSimpleDialog(errorUserMsg, showRestart, ErrorDialogResponse, LocalizeReader.GetString("Close_App"), LocalizeReader.GetString("Restart"));

            if (!errorDialogShowed)
            {
                errorDialogShowed = true;
            }
        }

        /// <summary>
        /// True comes from the "Close_App" choice and quits the application; false comes from
        /// "Restart" and restarts the hub.
        /// </summary>
        void ErrorDialogResponse(bool result)
        {
            if (result)
            {
                // Exit click
                Application.Quit();
            }
            else
            {
                // Restart
                NavigationManager.RestartHub();
            }
        }
    }
}
