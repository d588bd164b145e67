/*
 * Builds service endpoint URLs from the app settings held in DataContainer and sends device
 * registration, error report and media root requests through BaseJsonCommunication. It also
 * converts the API v5 root JSON into the app's converted data model. RetrieveAPIV5Root is the main
 * path: it checks the URL format, fetches the text and checks the success flag. It then
 * deserializes ApiARootModel and runs ConvertApiV5Root and then ConvertApiV5Root_PostProcess,
 * before handing the raw text and both models to the caller. Failures reach the caller through
 * failCallback with a numeric code, a localized user message and a technical message. Conversion
 * resolves media qualities through MediaQualityHelperService, using the user's maximum video
 * quality.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PanoramaVideoDemo.Model;
using Newtonsoft.Json;
using GalvaRio.Network;
using PanoramaVideoDemo.Model.ApiV5;
using UserData = PanoramaVideoDemo.Model.UserData;
using System.Linq;
using System.Text;
using GalvaRio;

namespace PanoramaVideoDemo.Service
{
    public static class APICommunicationService
    {
        #region URL

        /// <summary>
        /// Gets the API root URL.
        /// </summary>
        /// <returns>The API root URL.</returns>
        public static string GetUrl_APIV5RootUrl()
        {
            // The mock API flag is checked first, so the local test address is returned even when
            // no app setting is loaded.
            if (AppFeatureOption.ProgramTestFeatureOptions.USE_TEST_MOCKUP_API)
            {
                return "http://localhost/apitest.json";
            }

            // Callers get an empty string, not an exception, when settings are not loaded yet;
            // with settings present and multi hub off, the result is apiUrl followed by
            // /api/v5/media.
            if (DataContainer.instance.appSetting == null)
            {
                Debug.LogError("APICommunicationService.GetAPIV5RootUrl() AppSetting is not set yet.");
                return string.Empty;
            }
            else if (DataContainer.instance.appSetting.enableMultiHub)
            {
                return string.Concat(DataContainer.instance.appSetting.apiUrl, "/api/v5/debug/media");
            }
            else
            {
                return string.Concat(DataContainer.instance.appSetting.apiUrl, "/api/v5/media");
            }
        }

        static string GetUrl_DeviceRegistry()
        {
            // Registration reads appSettingSelf rather than appSetting, and returns an empty
            // string with an error log when it is missing.
            if (DataContainer.instance.appSettingSelf == null)
            {
                Debug.LogError("APICommunicationService.GetUrl_DeviceRegistry() appSettingOriginal is not set yet.");
                return string.Empty;
            }

            return DataContainer.instance.appSettingSelf.apiUrl + "/api/device";
        }


        /// <summary>
        /// Gets the URL_ error report.
        /// </summary>
        /// <returns>The URL_ error report.</returns>
        /// <param name="rootUrl">Root URL.</param>
        public static string GetUrl_ErrorReport(string rootUrl)
        {
            return rootUrl + "/api/device/report";
        }

        #endregion

        /// <summary>
        /// Gets the app setting from text.
        /// </summary>
        /// <returns>The app setting from text.</returns>
        /// <param name="text">Text.</param>
        public static AppSettingModel GetAppSettingFromText(string text)
        {
            // Leading and trailing whitespace is trimmed before parsing; GetHubSettingFromText
            // parses the same JSON shape but builds the hub part instead.
            RegistryHubSetting result = JsonConvert.DeserializeObject<RegistryHubSetting>(text.Trim());

            //AppSettingModel
            return result.CreateAppSetting();
        }
        
        /// <summary>
        /// Gets the hub setting from text.
        /// </summary>
        /// <returns>The hub setting from text.</returns>
        /// <param name="text">Text.</param>
        public static HubSettingModel GetHubSettingFromText(string text)
        {
            RegistryHubSetting result = JsonConvert.DeserializeObject<RegistryHubSetting>(text.Trim());

            //HubSettingModel
            return result.CreateHubSetting();
        }

        #region API Call

        public static void RegisterDevice(string regCode, Action<string, UserData.HubLibraryData> successCallback, Action<string> failCallback)
        {
            // The registration code is wrapped in a request model and posted as JSON; the success
            // handler turns the response into hub library data.
            RegistryRequestModel reqModel = RegistryRequestModel.CreateRequestModel(regCode);

            new BaseJsonCommunication<RegistryResponseModel>
                (
                GetUrl_DeviceRegistry(),
                "POST",
                JsonConvert.SerializeObject(reqModel),
                (respModel) =>
                {
                    UserData.HubLibraryData result = new UserData.HubLibraryData();
                    result.descriptionText1 = respModel.multiHubText1;
                    result.descriptionText2 = respModel.multiHubText2;
                    
                    
                    // A missing hub array becomes an empty list, so successCallback always
                    // receives a non-null hubList.
                    if (respModel.hubs != null)
                    {
                        HubInfoModel[] resultHubs = new HubInfoModel[respModel.hubs.Length];
                        for (int i = 0; i < resultHubs.Length; i++)
                        {
                            resultHubs[i] = respModel.hubs[i].CreateHubInfoModel();
                        }
                        
                        result.hubList = new List<HubInfoModel>(resultHubs);
                    }
                    else
                    {
                        result.hubList = new List<HubInfoModel>();
                    }
                    
                    // The device code from the response is passed along with the built hub data.
                    if (successCallback != null) { successCallback(respModel.deviceCode, result); }
                }
                , failCallback
                , true
                );
        }

        public static void ReportError(int errorCode, string userMsg, string techMsg, string stackTrace, Action successCallback = null, Action failCallback = null)
        {
            if (!AppFeatureOption.ProgramTestFeatureOptions.ENABLE_ERROR_REPORT || DataContainer.instance.appSetting == null) { return; } // no app setting: a scene run alone has no server

            // Without registry data, the report is sent with an empty registration code; it
            // carries the current apiUrl, which the other overload uses to build the report
            // address.
            string regCode = DataContainer.instance.registryData != null ? DataContainer.instance.registryData.registrationCode : string.Empty;

            ApiErrorReportModel reportModel = new ApiErrorReportModel(DataContainer.instance.appDeviceInfo, regCode, DataContainer.instance.appSetting.apiUrl, errorCode, userMsg, techMsg, stackTrace);
            ReportError(reportModel, successCallback, failCallback);
        }

        /// <summary>
        /// Reports the error.
        /// </summary>
        /// <param name="erm">Erm.</param>
        /// <param name="successCallback">Success callback.</param>
        /// <param name="failCallback">Fail callback.</param>
        public static void ReportError(ApiErrorReportModel erm, Action successCallback, Action failCallback = null)
        {
            // When reporting is switched off, this returns without calling either callback.
            if (!AppFeatureOption.ProgramTestFeatureOptions.ENABLE_ERROR_REPORT) { return; }

            // The address comes from the report's own apiUrl, and the string response is discarded
            // before the parameterless callbacks run.
            new BaseJsonCommunication<string>
                (
                GetUrl_ErrorReport(erm.apiUrl),
                "POST",
                JsonConvert.SerializeObject(erm),
                (s) => { if (successCallback != null) { successCallback(); } },
                (s) => { if (failCallback != null) { failCallback(); } }
                , true
                );
        }

        /// <summary>
        /// retrieve the API V5 Root.
        /// </summary>
        /// <param name="successCallback">(raw json string, rawModel, parsedModel).</param>
        /// <param name="failCallback">Fail callback.</param>
        public static void RetrieveAPIV5Root(string url, Action<string, ApiARootModel, ConvertedRootDataModel> successCallback, ErrorCallbackDel failCallback = null)
        {
            //define a Uri instance to capture if there are any URL format error.
            try
            {
                // Constructing a Uri throws on a malformed or relative address, which is reported
                // as code 103 before any request is sent.
                Uri _proofTest = new Uri(url);
            }
            catch
            {
                if (failCallback != null)
                {
                    failCallback(103, LocalizeReader.GetString("Error_General"), "APICommunicationService.RetrieveAPIV3Root() uri parser has error. please check url is correct: url=" + url, string.Empty);
                }
                return;
            }

            new BaseJsonCommunication<string>
                (
                url,
                "GET",
                string.Empty,
                (resultStr) =>
                {
                    // step counts how far processing got, so error messages show the stage that
                    // failed: 2 is the success check, 3 deserialization, 4 conversion, 5
                    // post-processing and 6 the success callback.
                    int step = 0;
                    string deserializeErrorPath = string.Empty;
                    try
                    {
                        //variable init
                        ApiARootModel rootApiModel = null;
                        ConvertedRootDataModel finalRootData = null;

                        step++;

                        //this is a raw JSON output result from API
                        resultStr = resultStr.Trim();

                        step++;
                        //parse the string, and raise error callback if format is error.
                        //deserialize method to convert types
                        var errorHandler = (EventHandler<Newtonsoft.Json.Serialization.ErrorEventArgs>)((sender, errorArgs) =>
                        {
                            // The handler only records the JSON path of the failing member; it
                            // does not mark the error handled, so Json.NET still throws and the
                            // catch below reports that path.
                            deserializeErrorPath = errorArgs.ErrorContext.Path;
                        });
                        // Keeps any globally registered default settings, and adds the error
                        // handler to them; only the full root deserialization below uses these
                        // settings, not the success check.
                        JsonSerializerSettings settings = JsonConvert.DefaultSettings != null ? JsonConvert.DefaultSettings() : new JsonSerializerSettings();
                        settings.Error = errorHandler;

                        //check success = true
                        StandardResponseCheckModel check = JsonConvert.DeserializeObject<StandardResponseCheckModel>(resultStr);
                        // A response with success false stops here: server code 911 is passed on
                        // as 120, and any other code as 100, with the step and server code in the
                        // message.
                        if (!check.success)
                        {
                            Debug.LogError(string.Format("APICommunicationService.RetrieveAPIV5Root() Error at step {0}, msg=\r\nserver response success false, code={1}", step, check.code));

                            // license expire
                            if (check.code == 911)
                            {
                                if (failCallback != null)
                                {
                                    failCallback(120, LocalizeReader.GetString("Error_General"), "Server give license expire error code back.", string.Empty);
                                }
                            }
                            else
                            {
                                if (failCallback != null)
                                {
                                    failCallback(100, LocalizeReader.GetString("Error_General"), string.Format("Error at step {0}, msg=\r\n server response success false, code={1}", step, check.code), string.Empty);
                                }
                            }

                            return;
                        }

                        //process
                        step++;
                        rootApiModel = JsonConvert.DeserializeObject<ApiARootModel>(resultStr, settings);


                        step++;
                        //parse root into the converted data model
                        finalRootData = ConvertApiV5Root(rootApiModel);

                        step++;
                        // Post-processing looks up converted scenes by id, so it has to follow the
                        // conversion.
                        ConvertApiV5Root_PostProcess(rootApiModel, finalRootData);

                        step++;
                        // result data set
                        if (successCallback != null) { successCallback(resultStr, rootApiModel, finalRootData); }
                    }
                    catch (Exception e)
                    {
                        // The first inner exception, when present, is reported instead, so the
                        // message names the underlying error rather than its wrapper.
                        if (e.InnerException != null) { e = e.InnerException; }

                        Debug.LogErrorFormat("APICommunicationService.RetrieveAPIV5Root() Error at step {0}, msg=\r\n{1}, \r\npath={2}, \r\nstacktrace={3}", step, e.Message, deserializeErrorPath, e.StackTrace);
                        if (failCallback != null)
                        {
                            failCallback(102, LocalizeReader.GetString("Error_General"), string.Format("Error at step {0}, msg=\r\n{1}, \r\npath={2}", step, e.Message, deserializeErrorPath), e.StackTrace);
                        }
                    }
                },
                (errorTechMsg) =>
                {
                    // Transport failures also use code 103, with the retrieve-fail message and the
                    // transport's own text.
                    if (failCallback != null)
                    {
                        failCallback(103, LocalizeReader.GetString("Error_Internet_API_Retrieve_Fail"), errorTechMsg, string.Empty);
                    }
                }
                , true
                );
            
        }

        #endregion

        #region Convert



        /// <summary>
        /// Converts the API V5 root.
        /// 稍微把命名改好，都統一再 convert 前先用 Api 命名，convert 後就是 Converted 命名.
        /// </summary>
        /// <returns>The converted root data.</returns>
        /// <param name="rootApiModel">Root API model.</param>
        public static ConvertedRootDataModel ConvertApiV5Root(ApiARootModel rootApiModel)
        {
            Debug.Log("APICommunicationService.ConvertApiV5Root() called.");

            #region Settings
            
            // Setting
            ConvertedRootDataModel rootData = new ConvertedRootDataModel();
            rootData.updated = rootApiModel.updated;
            
            rootData.googleAnalyticId = rootApiModel.settings.googleAnalyticsID;
            
            // The user's quality cap is read once and applied to every scene's main media below.
            MediaQualityType userSettingMaxVideoType = DataContainer.instance.userSettingData.maxVideoType;

            // hub setting
            rootData.hubSetting = rootApiModel.settings.CreateHubSettingModel();
            
            // loading message
            if (rootApiModel.loadingStory != null && rootApiModel.loadingStory.Length > 0)
            {
                for (int i = 0; i < rootApiModel.loadingStory.Length; i++)
                {
                    ApiLoadingMsgModel rollingText = rootApiModel.loadingStory[i];
                    
                    // next if < 0, goto next number in loading story (original version)
                    if (rollingText.next < 0)
                    {
                        // Entries with a negative next are chained in array order, and the last
                        // one wraps to the first: entries with pos 10, 20 and 30 and next -1 get
                        // 20, 30 and 10.
                        if (i + 1 < rootApiModel.loadingStory.Length)
                        {
                            rollingText.next = rootApiModel.loadingStory[i + 1].pos;
                        }
                        else
                        {
                            rollingText.next = rootApiModel.loadingStory[0].pos;
                        }
                    }

                    rootData.loadingTextList.Add(rollingText.CreateRollingTextModel());
                }
            }

            rootData.startSceneId = rootApiModel.settings.startScene;

            #endregion

            #region Media

            // scene
            List<SceneDataModel> sceneList = new List<SceneDataModel>();

            // media
            // (dict media_id, media_source_obj)
            Dictionary<int, MediaSourceData> mediaListDict = new Dictionary<int, MediaSourceData>();

            // 這表示「在解析 V3~V5 API 關聯圖時，需要砍掉的圖檔」。
            HashSet<int> badMedia = new HashSet<int>();


            foreach (var apiMedia in rootApiModel.media)
            {
                // Media ids must be unique: Dictionary.Add throws on a repeated id, which ends the
                // whole conversion in the caller's catch.
                mediaListDict.Add(apiMedia.mediaId, apiMedia.CreateMediaSource());
            }


            // get scene list
            foreach (var apiScene in rootApiModel.scenes)
            {
                SceneDataModel sceneData = new SceneDataModel(apiScene.sceneId, apiScene.title, string.Empty);
                // The scene version is the parsed lastUpdate text packed into a long by
                // DateTime.ToBinary; text that does not parse throws.
                sceneData.version = DateTime.Parse(apiScene.lastUpdate).ToBinary();

                // set start/end commmand
                sceneData.customData = new Dictionary<string, string>(apiScene.meta);
                // The endAction meta value becomes the end command; resetHiddenScenes set to true
                // adds a start command that clears watch counts, and otherwise there is no start
                // command.
                SceneCommandModel onEndCommand = ApiModelUtility.ApiSceneJumpActionIntToCmdModel(apiScene.GetMetaInt("endAction"));
                SceneCommandModel onStartCommand = apiScene.GetMetaBool("resetHiddenScenes") ? new SceneCommandModel(CommandType.clearWatchCount) : null;


                sceneData.SetStartEndCommand(onEndCommand, onStartCommand);

                //get the scene video URL
                sceneData.mediaSourceId = apiScene.contentMedia;
                // The media id is stored even when no such media exists, but a resource is
                // requested only for known ids.
                if (mediaListDict.ContainsKey(apiScene.contentMedia))
                {
                    if (mediaListDict[apiScene.contentMedia].sourceType == MediaSourceType.other)
                    {
                        // raw cause there is only one source in other type.
                        sceneData.SetRequireResource(apiScene.contentMedia, MediaQualityType.raw);
                    }
                    else
                    {
                        // Other source types get the best available quality at or near the user's
                        // cap.
                        sceneData.SetRequireResource(apiScene.contentMedia, MediaQualityHelperService.GetQuality_MainMedia(mediaListDict[apiScene.contentMedia], userSettingMaxVideoType));
                    }
                }

                //get spatial audio asset url
                sceneData.mediaAudioSourceId = apiScene.spatialAudioMedia;
                if (mediaListDict.ContainsKey(apiScene.spatialAudioMedia))
                {
                    sceneData.SetRequireResource(apiScene.spatialAudioMedia, MediaQualityType.raw);
                }      

                //combine action model into MIData, image box, video box, or...
                ConvertApiV5Root_SetMI(sceneData, apiScene.hotspots);

                // combine apiV5 control elements into SceneActionModel for deprecated UI
                ConvertApiV5Root_SetCMD(sceneData, apiScene.controls);

                // remove bad media (warning: don't remove in hot spots, we must remove request media from scene
                foreach (int key in sceneData.requiredResourcesDict.Keys.ToArray())
                {
                    // Keys are copied to an array first because entries are removed from the scene
                    // inside the loop; any resource id asked for by a hotspot or control that has
                    // no media entry goes into the delete set and is dropped from the scene.
                    if (!mediaListDict.ContainsKey(key))
                    {
                        badMedia.Add(key);
                        mediaListDict.Remove(key);
                        sceneData.RemoveRequiredResource(key);
                    }
                }
                
                sceneList.Add(sceneData);
            }

            rootData.sceneDataList = sceneList;
            rootData.mediaSourceDict = mediaListDict;
            rootData.mediaSourceDeleteSet = badMedia;

            #endregion

            return rootData;
        }

        /// <summary>
        /// Builds one interaction per hotspot and merges each hotspot's required resources, keyed
        /// by media id with a quality, into the scene, so the bad media check in ConvertApiV5Root
        /// covers them too.
        /// </summary>
        private static void ConvertApiV5Root_SetMI(SceneDataModel currentSceneDataModel, ApiSceneHotspotModel[] hotspotModelArray)
        {
            List<MediaInteractionDataModel> miList = new List<MediaInteractionDataModel>();
            foreach (ApiSceneHotspotModel hotspot in hotspotModelArray)
            {
                MediaInteractionDataModel newMi = hotspot.CreateMIData();

                // required bitmap for hot spot
                foreach (var kvp in hotspot.requiredResources)
                {
                    currentSceneDataModel.SetRequireResource(kvp.Key, kvp.Value);
                }
                
                miList.Add(newMi);
            }

            currentSceneDataModel.mediaInteractions = miList.ToArray();
        }
        
        private static void ConvertApiV5Root_SetCMD(SceneDataModel currentSceneDataModel, ApiSceneControlElementModel[] actionModelArray)
        {
            //new ScaneAction list
            List<SceneCommandModel> sceneCommandList = new List<SceneCommandModel>();
            foreach (ApiSceneControlElementModel apiAction in actionModelArray)
            {
                SceneCommandModel newCmd = apiAction.CreateSceneCommandModel();
                sceneCommandList.Add(newCmd);
            }

            // sort list with type order
            if (sceneCommandList.Count > 1)
            {
                // Orders commands by the numeric value of their type, lowest first; List.Sort is
                // not stable, so commands of the same type may change relative order.
                sceneCommandList.Sort((i, j) =>
                {
                    return (int)i.type - (int)j.type;
                });
            }
            
            currentSceneDataModel.commandWithUI = sceneCommandList.ToArray();
        }

        /// <summary>
        /// Needs the output of ConvertApiV5Root, because it finds converted scenes by id.
        /// </summary>
        private static void ConvertApiV5Root_PostProcess(ApiARootModel finalRootApiModel, ConvertedRootDataModel finalRootData)
        {
            //把影片關聯資訊放進去
            foreach (ApiSceneModel apiScene in finalRootApiModel.scenes)
            {
                SceneDataModel attachTargetScene = finalRootData.GetSceneById(apiScene.sceneId);
                // Related ids from the API are added to the scene's links, and then any id without
                // a converted scene is removed; the loop walks a copy because it removes from the
                // set it is reading.
                attachTargetScene.linkedScenes.UnionWith(apiScene.relatedSceneIds);
                foreach (int linkSceneid in new HashSet<int>(attachTargetScene.linkedScenes))
                {
                    if (finalRootData.GetSceneById(linkSceneid) == null)
                    {
                        attachTargetScene.linkedScenes.Remove(linkSceneid);
                    }
                }
            }

            //移除 id 為 0 的資源
            foreach (SceneDataModel scene in finalRootData.sceneDataList)
            {
                scene.RemoveRequiredResource(0);
            }
        }

        #endregion

    }
}
