/*
 * Loads the hub's data in the Prepare scene: it fetches the API v5 root, hands the converted hub
 * setting, loading texts, scenes and media to DataContainer and its scene data manager, and then
 * confirms the data as loaded (DataContainer.OnDataLoadedEvent). A failed fetch is raised as
 * onDataLoadErrorEvent; PrepareSceneScript then falls back to the cached start scene (offline
 * mode) or shows the error.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using PanoramaVideoDemo.Model;
using PanoramaVideoDemo.Model.ApiV5;
using PanoramaVideoDemo.Service;

namespace PanoramaVideoDemo.ScenePrepare
{
    public class APIUpdater : MonoBehaviour
    {
        public event ErrorCallbackDel onDataLoadErrorEvent;

        IEnumerator Start()
        {
            // one frame later, so PrepareSceneScript.Start has subscribed even if the request fails at once
            yield return null;
            APICommunicationService.RetrieveAPIV5Root(APICommunicationService.GetUrl_APIV5RootUrl(), OnRootRetrieved, OnRootFailed);
        }

        private void OnRootRetrieved(string rawJson, ApiARootModel apiModel, ConvertedRootDataModel converted)
        {
            // the scene was left while loading
            if (this == null)
                return;

            DataContainer.instance.SetHubSetting(converted.hubSetting);
            DataContainer.instance.SetPrepareScreen(converted.loadingTextList);
            DataContainer.instance.sceneDataManager.SetNewSceneCollectionData(converted.sceneDataList, converted.startSceneId, converted.mediaSourceDict, converted.mediaSourceDeleteSet.ToArray());
            DataContainer.instance.ConfirmDataLoaded();
        }

        private void OnRootFailed(int errorCode, string userMsg, string techMsg, string stackTrace = null)
        {
            Debug.LogErrorFormat("APIUpdater.OnRootFailed() hub data not loaded. code={0} {1}", errorCode, techMsg);
            if (this != null && onDataLoadErrorEvent != null)
                onDataLoadErrorEvent(errorCode, userMsg, techMsg, stackTrace);
        }
    }
}
