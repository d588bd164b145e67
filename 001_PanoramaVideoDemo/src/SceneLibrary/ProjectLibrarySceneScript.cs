/*
 * Start registers the device through APICommunicationService with the saved registration code. On
 * success the returned device code and hub list are saved in DataContainer and one button per hub
 * is built; on failure the hubs saved earlier are shown or, if there are none, an error dialog.
 * Choosing a button stores that hub's index in DataContainer and loads the Prepare scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using GalvaRio;
using GalvaRio.Network;
using PanoramaVideoDemo.Model;
using PanoramaVideoDemo.Model.UserData;
using PanoramaVideoDemo.Service;
using PanoramaVideoDemo.UI;

namespace PanoramaVideoDemo.SceneLibrary
{
    /// <summary>
    /// Hub library (multi-hub): registers the device, lists the hubs it may open (one button named by the hub)
    /// and opens Prepare for the chosen one. Without an answer it lists the hubs saved by the last registration.
    /// </summary>
    public class ProjectLibrarySceneScript : MonoBehaviour
    {
        [SerializeField]
        private StreamerUIRawImage hubIconPrefab;
        [SerializeField]
        private GameObject settingElementGO;

        void Start()
        {
            UserRigManager.instance.ShowVisualObjects(true);
            if (settingElementGO != null)
                settingElementGO.SetActive(AppFeatureOption.ExperimentFeatureOptions.SHOW_SETTING_IN_LIBRARY);

            APICommunicationService.RegisterDevice(DataContainer.instance.registryData.registrationCode, RegisterDevice_Success, RegisterDevice_Fail);
        }

        private void RegisterDevice_Success(string deviceCode, HubLibraryData hubLibraryData)
        {
            Debug.LogFormat("ProjectLibrarySceneScript.RegisterDevice_Success() deviceCode={0} hubs={1}", deviceCode, hubLibraryData.hubList.Count);
            // ShowHubs builds from DataContainer.hubLibraryData, not from this argument, so the
            // save has to come before it.
            DataContainer.instance.SetRegistryCode(deviceCode);
            DataContainer.instance.SaveHubEntryInfo(hubLibraryData);
            ShowHubs();
        }

        private void RegisterDevice_Fail(string errorMsg)
        {
            Debug.LogErrorFormat("ProjectLibrarySceneScript.RegisterDevice_Fail() {0}", errorMsg);
            List<HubInfoModel> savedHubs = DataContainer.instance.hubLibraryData.hubList;
            // A null or empty saved list leaves nothing to open; the dialog has no cancel button
            // and no callback, so the scene stays as it is.
            if (savedHubs == null || savedHubs.Count == 0)
                PersistantCanvas.ShowSimpleDialog(LocalizeReader.GetString("Error_Internet_NotAvailable_MissingContent"), false, null);
            else
                ShowHubs();
        }

        private void ShowHubs()
        {
            // The answer can arrive after the scene was unloaded; Unity's overloaded == makes a
            // destroyed component compare equal to null, so no buttons are built on a dead object.
            if (this == null)
                return;

            List<HubInfoModel> hubs = DataContainer.instance.hubLibraryData.hubList;
            for (int i = 0; i < hubs.Count; i++)
            {
                // A per-iteration copy of i for the lambda, so each button passes its own index
                // instead of the loop's final value.
                int hubIndex = i;
                Button hubButton = PersistantCanvas.CreateButton(transform, hubs[i].hubName, hubs[i].hubName);
                hubButton.onClick.AddListener(() => SelectHub(hubIndex));

                if (hubIconPrefab != null && !string.IsNullOrEmpty(hubs[i].iconUrl))
                    Instantiate(hubIconPrefab, hubButton.transform, false).StartRetrieveImage(hubs[i].iconUrl, null, msg => Debug.LogWarning("ProjectLibrarySceneScript.ShowHubs() hub icon not loaded: " + msg));
            }
        }

        private void SelectHub(int index)
        {
            DataContainer.instance.SetHubEntry(index);
            SceneManager.LoadScene(AppConstant.SCENE_NAME_PREPARE);
        }
    }
}
