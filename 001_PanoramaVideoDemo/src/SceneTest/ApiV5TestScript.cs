/*
 * Test screen that fetches an API root from the URL in the input field when the start button is
 * pressed, then reports on it in two text outputs. The raw response is shown unless it is too
 * long. The converted data is then checked: scenes must exist and the start media must resolve.
 * Navigation commands and media hotspots must point at existing media, and hotspot triggers and
 * links must be current. Each scene's media source needs valid raw and transcoded URLs. Each
 * problem is appended as a line; if none was written, a success line is shown, and network
 * failures replace the output with the error message.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using PanoramaVideoDemo.Service;
using PanoramaVideoDemo.Model;
using PanoramaVideoDemo.Model.ApiV5;
using PanoramaVideoDemo.MediaInteractive.Hotspot;
using GalvaRio;

namespace PanoramaVideoDemo.SceneTest
{
    /// <summary>
    /// A test script for checking API connection and respond.
    /// </summary>
    public class ApiV5TestScript : MonoBehaviour
    {
        [SerializeField]
        private InputField apiInput;

        [SerializeField]
        private Button startButton;

        [SerializeField]
        private Text apiResponseOutput;

        [SerializeField]
        private Text apiDeserializeOutput;

        /// <summary>
        /// Both models are set only by the response callback, and the checks are skipped when
        /// either one is missing.
        /// </summary>
        ApiARootModel apiRootModel;
        ConvertedRootDataModel convertedRootModel;

        private void Awake()
        {
            startButton.onClick.AddListener(StartTest);
        }

        private void StartTest()
        {
            string url = apiInput.text;
            // Cleared so that a failed request leaves no earlier model behind.
            apiRootModel = null;

            APICommunicationService.RetrieveAPIV5Root(
                url,
                CommunicationResponse,
                OutputInternetError
            );
        }

        private void CommunicationResponse(string resp, ApiARootModel newApiModel, ConvertedRootDataModel newConvertedModel)
        {
            // Responses longer than 15100 characters are replaced by a notice.
            if (resp.Length <= 15100)
            {
                apiResponseOutput.text = resp;
            }
            else
            {
                apiResponseOutput.text = "response is too long to show here.";
            }

            apiRootModel = newApiModel;
            convertedRootModel = newConvertedModel;

            TestRootJsonObj();

            // The checks begin by writing a single blank line and then only append, so a trimmed
            // empty output means no problem was found; if the models were missing, earlier text
            // stays.
            if (apiDeserializeOutput.text.Trim().Equals(string.Empty))
            {
                OutputResult("looks good, no error");
            }
        }

        private void TestRootJsonObj()
        {
            if (apiRootModel == null || convertedRootModel == null)
            {
                return;
            }

            // Clears the output, leaving one line break that the trimmed check in
            // CommunicationResponse ignores.
            OutputResult(string.Empty);

            #region [test validity]

            if (convertedRootModel.sceneDataList == null || convertedRootModel.sceneDataList.Count <= 0)
            {
                OutputResult("Scene is empty!", false);
            }

            if (apiRootModel.GetStartMedia() == null)
            {
                OutputResult(string.Format("start media not found,  startMedia={0}", apiRootModel.settings.startScene), false);
            }

            foreach (SceneDataModel s in convertedRootModel.sceneDataList ?? new List<SceneDataModel>())
            {
                // Gathers the UI commands and the optional start and end commands so all of them
                // are checked the same way.
                List<SceneCommandModel> commandTest = new List<SceneCommandModel>();

                if (s.commandWithUI != null)
                {
                    commandTest.AddRange(s.commandWithUI);
                }

                if (s.startSceneCommand != null)
                {
                    commandTest.Add(s.startSceneCommand);
                }

                if (s.endSceneCommand != null)
                {
                    commandTest.Add(s.endSceneCommand);
                }

                if (commandTest.Count > 0)
                {
                    foreach (SceneCommandModel csData in commandTest)
                    {
                        // Only navigation commands carry a target scene, and a target id of 0 or
                        // less is not looked up.
                        if (csData.type == CommandType.back
                            || csData.type == CommandType.forward
                            || csData.type == CommandType.home
                            || csData.type == CommandType.previous
                        )
                        {
                            if (csData.parameters.targetSceneEntry.targetSceneId > 0
                                && apiRootModel.GetMedia(csData.parameters.targetSceneEntry.targetSceneId) == null)
                            {
                                OutputResult(
                                    string.Format("controls jump targetMediaId not found, attr.targetMediaId={0} scene id={1}",
                                        csData.parameters.targetSceneEntry.targetSceneId, s.id),
                                    false
                                );
                            }
                        }
                    }
                }

                if (s.mediaInteractions != null && s.mediaInteractions.Length > 0)
                {
                    foreach (MediaInteractionDataModel mi in s.mediaInteractions)
                    {
                        // Only interactions that carry a hotspot model are checked.
                        if (mi.miAdditionalData.ContainsKey("HotspotModel"))
                        {
                            HotspotData hotspotApiModel =
                                (HotspotData)mi.miAdditionalData["HotspotModel"];

                            // Any trigger other than the two gaze types is reported as obsolete.
                            if (hotspotApiModel.markerTrigger != HotspotTriggerType.gazeDelay
                                && hotspotApiModel.markerTrigger != HotspotTriggerType.gazeTime)
                            {
                                OutputResult(string.Format("hotspots marker trigger obsolete, marker.trigger={0}, type={1}, scene id={2}",
                                    hotspotApiModel.markerTrigger, hotspotApiModel.type, s.id),
                                    false
                                );
                            }

                            if (hotspotApiModel.type == HotspotType.externalLink
                                && !GalvaRioUtility.IsUrlValid(hotspotApiModel.webUrl))
                            {
                                OutputResult(string.Format("hotspots attributes url not valid, attributes.url={0}, type={1}, scene id={2}",
                                    hotspotApiModel.webUrl, hotspotApiModel.type, s.id), 
                                    false);
                            }

                            if (hotspotApiModel.type == HotspotType.media
                                && apiRootModel.GetMedia(hotspotApiModel.sceneEntry.targetSceneId) == null)
                            {
                                OutputResult(string.Format("hotspots attributes targetMediaId not found, attributes.targetMediaId={0}, type={1}, scene id={2}",
                                    hotspotApiModel.sceneEntry.targetSceneId, hotspotApiModel.type, s.id),
                                    false);
                            }
                        }
                    }
                }

                // A source id of 0 is reported directly; otherwise TestMediaSource writes its own
                // line first, and this adds the scene id.
                if (s.mediaSourceId == 0)
                {
                    OutputResult(string.Format("media source is 0!!!, scene id={0}", s.id), false);
                }
                else if (!TestMediaSource(s.mediaSourceId, true))
                {
                    OutputResult(string.Format("media source showed above is not valid, scene id={0}", s.id), false);
                }
            }

            #endregion [test validity]
        }

        /// <summary>
        /// Requires the source to exist with a valid raw URL and, when requireTranscoding is true,
        /// valid HD, Full HD and 4K URLs; the first failure writes a line and returns false.
        /// </summary>
        private bool TestMediaSource(int targetId, bool requireTranscoding)
        {
            if (!convertedRootModel.mediaSourceDict.ContainsKey(targetId)
                || convertedRootModel.mediaSourceDict[targetId] == null
                )
            {
                OutputResult(string.Format("media source not found, target media Id={0}", targetId), false);
                return false;
            }

            MediaSourceData mSource = convertedRootModel.mediaSourceDict[targetId];
            if (!GalvaRioUtility.IsUrlValid(mSource.GetUrlStruct(MediaQualityType.raw).url))
            {
                OutputResult(string.Format("media source raw not valid, media source id={0}", mSource.id), false);
                return false;
            }

            if (requireTranscoding)
            {
                if (!GalvaRioUtility.IsUrlValid(mSource.GetUrlStruct(MediaQualityType.resHD).url)
                    || !GalvaRioUtility.IsUrlValid(mSource.GetUrlStruct(MediaQualityType.resFullHD).url)
                    || !GalvaRioUtility.IsUrlValid(mSource.GetUrlStruct(MediaQualityType.res4k).url))
                {
                    OutputResult(string.Format("media source video transcoding not work!!!, media source id={0}", mSource.id), false);
                    return false;
                }
            }
            return true;
        }

        private void OutputInternetError(int errorCode, string userMessage, string techMessage = "", string stackTrace = "")
        {
            // Clears the previous output and shows the technical message and stack trace; the user
            // message is not shown.
            OutputResult("Internet or Server failed \r\n msg=" + techMessage + "\r\n" + stackTrace, true);
        }

        /// <summary>
        /// Appends the message as a line, clearing the output first unless clear is false; the
        /// checks pass false so their lines accumulate.
        /// </summary>
        private void OutputResult(string message, bool clear = true)
        {
            if (clear)
            {
                apiDeserializeOutput.text = string.Empty;
            }

            apiDeserializeOutput.text += (message + "\r\n");
        }
    }
}
