/*
 * Drives switching between media scenes and handles the back key. A single private instance,
 * created when the class is first used, hooks Unity's sceneLoaded callback and does its work
 * behind static methods. StartLoadScene checks a scene id against DataContainer, picks a streamed
 * or local version and hands it to StartLoadScene_Prepare. That method records the old scene on a
 * back stack and then refreshes the running scene, lets it load the new one in place, or loads a
 * different Unity scene in a coroutine. Back presses pop that stack, and fall back to hub
 * selection or quitting when it is empty.
 */
using PanoramaVideoDemo.Analytics;
using PanoramaVideoDemo.Model;
using PanoramaVideoDemo.Model.UserData;
using PanoramaVideoDemo.Service;
using PanoramaVideoDemo.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using GalvaRio.Network;
using GalvaRio;


namespace PanoramaVideoDemo
{
    public class NavigationManager
    {
        /// <summary>
        /// Built by the static initializer; the constructor is private, so every static method here
        /// works on this one object and its back stack.
        /// </summary>
        private static NavigationManager instance = new NavigationManager();

        private NavigationManager()
        {
            this.backStack = new Stack<int>();
            // SceneLoaded sets this back to false, which ends the back-key lock that the load
            // coroutine starts.
            this.sceneIsLoading = false;

            //自行掛上Unity的監聽事件
            //訂閱SceneLoaded 事件
            SceneManager.sceneLoaded += this.SceneLoaded;
            //訂閱App要結束的事件
            onAppExitEvent += this.ClearData;

            // Because ClearData is subscribed here, every AppExitCalled also empties pools,
            // caches, downloads and the back stack.
            Debug.Log("NavigationManager() instance created.");
        }

        // === 在各種分配情況下要使用的事件 ===
        //App exit事件
        public event Action onAppExitEvent;

        // === 返回鍵要處理的動作 ===
        /// 暫時記錄領取點擊要如何動作的地方
        public Action BackOverrideAction;

        /// 紀錄所有的scene回溯過程資料
        private Stack<int> backStack;

        /// 讓Double Back quit比較平滑
        private bool exitDialogShowed;

        /// 讓Scene切換更加可控制
        private bool sceneIsLoading;

        // === Scene loading的Callback ====================
        /// Scene Load結束的時候要做的事
        void SceneLoaded(Scene newScene, LoadSceneMode loadMode) {
            //離開的時候會清除
            this.exitDialogShowed = false;

            //不論何時load到新的Scene的時候，sceneLoading都會受到影響
            this.sceneIsLoading = false;
        }

        // === 狀態的更新 ==============================================
        /// 返回鍵是否按下
        private static bool IsBackClicked() {
            // GetKeyUp is true only in the frame the key is released, so Update_BackClick has to
            // be polled once per frame.
            return Input.GetKeyUp(KeyCode.Escape);
        }

        /// 當畫面更新的時候會進行的動作
        public static void Update_BackClick() {
            //偵測到back被按下的時候
            if (IsBackClicked()) {
                instance.BackClicked();
            }
        }



        // === 狀態的更新 ==============================================
        //因為場景的變動要進行的動作
        public static void DoSceneForward(int oldSceneId, int newSceneId) {
            //返回鍵的處理
            instance.ProcessBackStack(oldSceneId, newSceneId);
        }

        //回溯前一個場景的動作
        public static void DoSceneBack() {
            instance.BackToLastScene();
        }

        //重新啟動目前的Hub
        public static void RestartHub() {
            instance.RestartCurrentHub();
        }

        //返回Hub Select頁面
        public static void ReturnToHubSelector()
        {
            instance.BackToHubSelector();
        }

        //設定一個ControllerButton按鈕的緊急呼叫功能
        public static void SetOverrideBackAction(Action newAction) {
            // Only one override is held; a new one replaces any earlier action without calling it.
            instance.BackOverrideAction = newAction;
        }

        //解開ControllerButton按鈕的緊急呼叫功能
        public static void UnsetOverrideBackAction(Action oldAction) {
            //和目前的Action相同的時候清除，不同的時候就不用清除
            if (instance.BackOverrideAction == oldAction) {
                // Delegate equality compares target and method, so a caller clears only the action
                // it set itself, not one that another caller set later.
                instance.BackOverrideAction = null;
            }
        }


        /// App要關閉的時候呼叫這個
        public static void AppExitCalled() {
            //呼叫instance onAppExitCalled function.
            if (instance.onAppExitEvent != null)
            {
                // Handlers run in subscription order, so the instance's own ClearData runs first.
                instance.onAppExitEvent();
            }
        }

        // === 資料檢查 =================================================
        /// 檢查Scene是否可使用 (是否可以Load)
        /// 如果檢查的時候還會啟動Load的話，canStream必須設置為true
        public static bool CanStartLoadScene (int sceneId, bool canStream = false) {
            //debug狀態下不會使用DataContainer
            if (DataContainer.instance == null) {
                // Without a DataContainer, as when a scene is run alone in the editor, no scene
                // counts as loadable.
                return false;
            }

            // offline交由使用者判定
            if (DataContainer.instance.offlineMode) {
                // Offline mode overrides the caller, so only scenes that are playable from local
                // data pass.
                canStream = false;
            }

            //檢查這個Scene是否存在
            SceneDataModel newScene = DataContainer.instance.sceneDataManager.GetSceneData(sceneId);
            //檢查這個新場景的來源是否存在
            MediaSourceData newMainSource = newScene == null ? null : DataContainer.instance.sceneDataManager.GetMediaSource(newScene.mediaSourceId);

            //不存在的時候離開
            if (newScene == null || newMainSource == null) {
                return false;
            }

            //資料類型不是Panorama image和video就不需要繼續了
            if (newMainSource.sourceType != MediaSourceType.image
                && newMainSource.sourceType != MediaSourceType.video) {
                // This check accepts only image and video sources, while StartLoadScene also
                // accepts other non-unknown types.
                return false;
            }

            //檢查能不能進行開啟 
            bool isStreaming = DataContainer.instance.enableStreaming && canStream;
            // Streaming needs both the global setting and the caller's flag; without it the scene
            // must pass IsScenePlayable. Example: enableStreaming true, canStream false and a
            // scene that fails IsScenePlayable gives false.
            bool canLoad = DataContainer.instance.sceneDataManager.IsScenePlayable(newScene);

            //如果不使用串流，而且也無法load的時候會跳開
            if (!isStreaming && !canLoad) {
                return false;
            }

            //這之後就是可以開啟了
            return true;
        }

        /// 啟動Scene的操作
        public static void StartLoadScene(int sceneId, bool useStream = false, int startTime = 0, bool processStack = true, bool autoPlay = true ,  SceneCommandModel overrideEndAction = null) {
            if (DataContainer.instance == null) {
                Debug.LogError("NavigationManager.StartLoadMedia(): DataContainer.instance is null. Editor test?");
                return;
            }

            // offline交由使用者判定
            if (DataContainer.instance.offlineMode) {
                // As in CanStartLoadScene, offline mode turns streaming off.
                useStream = false;
            }

            //===選擇模式(Streaming或者非Streaming)===
            //檢查你查詢的這個scene是否存在
            if (!DataContainer.instance.sceneDataManager.SceneExist(sceneId)) {
                // An unknown id stops here, so the later lookups can rely on the scene existing.
                Debug.LogErrorFormat("NavigationManager.StartLoadMedia() sceneId doesn't exist! id={0}", sceneId);
                return;
            }

            //使用StreamSceneList裡的stream引導資料，否則就會使用非stream版的資料
            SceneDataModel selectedScene;
            // The streamed variant is used only when asked for and present; otherwise the regular
            // data for the same id is taken.
            if (useStream && DataContainer.instance.sceneDataManager.SceneExist(sceneId, true))
            {
                selectedScene = DataContainer.instance.sceneDataManager.GetSceneData(sceneId, true);
            }
            else
            {
                selectedScene = DataContainer.instance.sceneDataManager.GetSceneData(sceneId);
            }

            //===選擇場景===
            //查詢媒體原始的資料
            var newMainSource = DataContainer.instance.sceneDataManager.GetMediaSource(selectedScene.mediaSourceId);

            //檔案類型截斷檢查
            if (newMainSource == null || newMainSource.sourceType == MediaSourceType.unknown) {
                Debug.LogErrorFormat("NavigationManager.StartLoadMedia(): no suitable scene. newMainSource.sourceType={0}", newMainSource?.sourceType);
                return;
            }

            // This is the value passed on, so a stream request is dropped when streaming is off
            // globally.
            bool isStreaming = DataContainer.instance.enableStreaming && useStream;
            bool canLoad = DataContainer.instance.sceneDataManager.IsScenePlayable(selectedScene);

            //如果不使用串流，而且也無法load的時候會跳開
            if (!isStreaming && !canLoad) {
                Debug.LogErrorFormat("NavigationManager.StartLoadScene(): newScene is not yet completely cached. id={0}", selectedScene.id);
                return;
            }

            instance.StartLoadScene_Prepare(selectedScene, newMainSource, isStreaming, startTime, processStack, autoPlay, overrideEndAction);
        }

        ///設定場景資料
        void StartLoadScene_Prepare(SceneDataModel newScene, MediaSourceData newMainSource, bool streaming = false, int startTime = 0, bool processStack = true, bool autoPlay = true, SceneCommandModel overrideEndAction = null) {
            // The scene being left is read from the current selection before SetSelectedScene
            // replaces it.
            SceneDataModel oldScene = DataContainer.instance.sceneDataManager.GetSceneData(DataContainer.instance.selectedSceneId);

            //不可以跳到現在的畫面
            if (oldScene == null || newScene.id == oldScene.id) {
                // Reloading the current scene, or loading with nothing selected, pushes nothing,
                // so the stack gets no entry that points back to the same scene.
                processStack = false;
            }

            //做進入Sceneㄧ個新的Scene的動作
            if (processStack) {
                // Pushes the old id; BackToLastScene passes processStack false, so popping an
                // entry does not push it again.
                NavigationManager.DoSceneForward(oldScene.id, newScene.id);
            }

            Debug.LogFormat("NavigationManager.StartLoadScene_Prepare(): Ready to play scene. id={0} streaming={1} version={2} current={3}", 
                                        newScene.id, streaming, newScene.version, newScene.current);
            //設定新場景
            DataContainer.instance.SetSelectedScene(newScene.id, streaming, startTime, autoPlay, overrideEndAction);

            //如果在原始的場景的話會偷吃部分步驟的做法(減少載入動作)
            if (MediaSceneScriptBase.currentScene != null 
                && oldScene != null && newScene.id == oldScene.id) {
                // Same id with a scene already running: the scene is only refreshed one frame
                // later, and no Unity scene is loaded.
                AppManager.instance.StartCoroutine(CurrentScene_RefreshCurrentScene());
            }
            else if (MediaSceneScriptBase.currentScene != null 
                     && MediaSceneScriptBase.currentScene.CanDirectLoad(newScene)) {
                // A different scene that the running scene says it can show directly is loaded in
                // place, again one frame later.
                AppManager.instance.StartCoroutine(CurrentScene_LoadNewScene());
            }
            else {
                //####暫時的記錄動作####
                if (newScene.customData != null && newScene.customData.ContainsKey("NewViewParam") && 
                    newScene.customData["NewViewParam"].Equals("EquiRect180_3DLR")) {
                    Debug.Log("NavigationManager.StartLoadScene_Prepare() experimental data detected. EquiRect1803D.");
                    // Forcing left-right stereo sends the source to the stereo scene variant in
                    // the switch below.
                    newMainSource.stereoType = MediaStereoType.leftRight;
                }

                string unitySceneName = string.Empty;
                // Mono images and videos go to the plain scenes and any other stereo type to the
                // stereo ones; other sources use the native scene, and anything else leaves the
                // name empty.
                switch (newMainSource.sourceType) {
                    case MediaSourceType.image:
                        if (newMainSource.stereoType == MediaStereoType.mono)
                            unitySceneName = "20ImageScene";
                        else
                            unitySceneName = "21ImageStereoScene";
                        break;
                    case MediaSourceType.video:
                        if (newMainSource.stereoType == MediaStereoType.mono)
                            unitySceneName = "30VideoScene";
                        else
                            unitySceneName = "31VideoStereoScene";
                        break;
                    case MediaSourceType.other:
                        unitySceneName = "40UnityNativeScene";
                        break;
                    default:
                        break;
                }

                //如果這個場景是不存在的
                if (string.IsNullOrEmpty(unitySceneName)) {
                    // Ends before any cache is cleared or any scene is loaded.
                    Debug.LogErrorFormat("NavigationManager.StartLoadScene_Prepare(): no suitable scene? newMainSource.sourceType={0}", newMainSource.sourceType);
                    return;
                }
                Debug.LogFormat("NavigationManager.StartLoadScene_Prepare(): suitable scene found, unity scene name={0} newMainSource.sourceType={1}", unitySceneName, newMainSource.sourceType);

                //為了讓讀取大容量的Texture類型的時候快速的清除之前的Texture資料
                //使用MediaSourceUrlStruct避免Resource, Local的url重複(不一樣)
                if (oldScene != null) {
                    //用舊稿減去新稿內容，得到新場景不需要的項目
                    HashSet<MediaSourceUrlStruct> exceptList = DataContainer.instance.sceneDataManager.GetMediaSourceUrlSet(oldScene.requiredResourcesDict);
                    // Example: the old scene needs A, B and C and the new one needs B and D;
                    // ExceptWith leaves A and C, whose memory caches are dropped, while B stays
                    // for reuse.
                    if (exceptList != null && exceptList.Count > 0) {
                        exceptList.ExceptWith(DataContainer.instance.sceneDataManager.GetMediaSourceUrlSet(newScene.requiredResourcesDict));

                        //可以清除的個別Cache資料 (該Cache全部都要消失)
                        CacheManager.RemoveMemoryCache(exceptList.Select(x => x.url).ToArray());
                    }
                }

                if (AppFeatureOption.DefaultBehaviourOptions.ALWAYS_CLEAR_CACHE) {
                    // When this option is on, every full scene switch also empties the whole
                    // memory cache, after the selective removal above.
                    CacheManager.ClearAllMemoryCache(true);
                }

                AppManager.instance.StartCoroutine(StartLoadScene_LoadCoroutine(newScene, unitySceneName));
            }

            //紀錄開啟了什麼Scene
            AppAnalytic.LogScene(newScene.name);
        }

        System.Collections.IEnumerator CurrentScene_RefreshCurrentScene() {
            //等待一個Frame,等其他Object完成更新後再更新目前的畫面
            yield return null;
            MediaSceneScriptBase.currentScene.RefreshCurrentScene();
        }

        System.Collections.IEnumerator CurrentScene_LoadNewScene() { 
            //等待一個Frame,等其他Object完成更新後再更新目前的畫面
            yield return null;
            MediaSceneScriptBase.currentScene.LoadNewScene();
       } 

        /// 開始讀取資料的Coroutine, 轉換到另一個Scene(Unity用的Scene)
        System.Collections.IEnumerator StartLoadScene_LoadCoroutine(SceneDataModel selectedScene, string unitySceneName) {
            // Set before the first yield, so back presses are ignored until SceneLoaded clears the
            // flag.
            sceneIsLoading = true;
            //暫時越過update
            yield return null;

            //等待上一個Scene被關閉,(這會需要一些時間)
            if (MediaSceneScriptBase.currentScene != null) {
                MediaSceneScriptBase.currentScene.CloseCurrentScene();
                // Polls once per frame until the scene reports itself closed.
                while (MediaSceneScriptBase.currentScene.isOpen) {
                    yield return null;
                }
            }


            // The view is counted and saved before the Unity scene changes.
            selectedScene.AddWatchedCount();
            selectedScene.SaveData();

            //進行Scene的轉換
            SceneManager.LoadScene(unitySceneName);

            //==> 這後面的程式都不會被呼叫到 ==> 另一個Scene的MediaSceneScriptBase會負責後面的Coroutine
        }



        /// 將目前切出的Scene進入到Back Stack的排序內
        void ProcessBackStack(int oldSceneId, int newSceneId) {
            //記錄起來整個Back Stack的資料
            this.backStack.Push(oldSceneId);
        }


        // === 觸發事件的處理 ===
        /// Back 動作
        void BackClicked() {
            //覆寫Back事件的動作
            if (BackOverrideAction != null) {
                // The override runs instead of any navigation, even while a scene is loading, and
                // is cleared afterwards, so one press uses it up.
                BackOverrideAction();

                //只處理一次就會被消除
                BackOverrideAction = null;
                return;
            }

            /// 切換的時候無法使用Back離開
            if (sceneIsLoading) {
                // Stops a second back press from starting another load while the coroutine is
                // still closing the old scene.
                return;
            }

            //先試看看能不能回到上一個Scene
            bool wentBack = this.BackToLastScene();

            //如果無法回到Scene的話，根據目前場景決定
            if (!wentBack) {
                // With an empty back stack the active Unity scene decides: the splash scene quits
                // at once, multi-hub mode outside the library returns to it, and any other case
                // asks before quitting.
                if (SceneManager.GetActiveScene().name.Equals("03SplashSphere")) {
                    //在開始畫面按下Back按鈕會直接離開程式
                    BackClicked_ConfirmQuit(true);
                }
                else if (DataContainer.instance.enableMultiHub && !SceneManager.GetActiveScene().name.Equals("05ProjectLibrary")) {
                    //多Hub模式會強制跳離目前的Hub
                    this.BackToHubSelector();
                }
                else {
                    //其他的狀態一律結束App，結束前要先詢問使用者
                    if (!exitDialogShowed)
                    {
                        //如果沒有顯示過對話盒的話
                        PersistantCanvas.ShowSimpleDialog(PublisherPlatformService.publishApi.GetExitAppString(), true, BackClicked_ConfirmQuit);
                        // Marks the dialog as shown. A second press then quits only if the
                        // platform API allows exit on repeated presses, and a scene load clears
                        // the mark.
                        exitDialogShowed = true;
                    }
                    else
                    {
                        //如果已經顯示過一次對話盒了
                        if (PublisherPlatformService.publishApi.MultiBackExitApp())
                        {
                            //立即結束
                            this.BackClicked_ConfirmQuit(true);
                        }
                    }
                }
            }
        }

        /// Back動作中的詢問Dialog會詢問的狀態
        private void BackClicked_ConfirmQuit(bool confirm) {
            //離開的時候會清除
            exitDialogShowed = false;

            if (confirm) {
                Debug.Log("NavigationManager.BackClicked_ConfirmQuit() Application will quit.");
                Application.Quit();
            }
        }

        /// 回到上一個場景
        bool BackToLastScene() {
            //有紀錄的話就回到上一個場景
            if (this.backStack.Count > 0) {
                Debug.LogFormat("NavigationManager.BackToLastScene() backstack retrieve id={0}", backStack.Peek());
                // Passes the current streaming choice, so going back keeps the mode in use; play
                // starts at time 0 and nothing is pushed onto the stack.
                StartLoadScene(backStack.Pop(), DataContainer.instance.selectedSceneStreaming, 0, false);
                return true;
            }
            else {
                return false;
            }
        }

        /// 回到開始的Scene(ProjectLibrary頁面)
        void BackToHubSelector() {
            // Checks that the library scene is in the build first, so when it is missing, caches
            // and the back stack are left untouched.
            if (!Application.CanStreamedLevelBeLoaded("05ProjectLibrary"))
            {
                Debug.LogError("NavigationManager.BackToHubSelector() scene not found.");
                return;
            }

            //在回Hub Selector的時候，清除所有可清除的資料
            this.ClearData();

            //進行動作
            SceneManager.LoadScene("05ProjectLibrary");
        }

        /// 重新開始目前的Hub(10Prepare)
        void RestartCurrentHub()
        {
            //在回開始選單的時候，清除所有可清除的資料
            this.ClearData();

            //切換到onlineMode
            DataContainer.instance.SwitchToOnlineMode();
            // Unlike the other switches here, this one loads asynchronously, after data is cleared
            // and DataContainer is back in online mode.
            SceneManager.LoadSceneAsync("10Prepare");
        }

        /// <summary>
        /// Shared by hub selection, hub restart and app exit; once the back stack is emptied, a
        /// later back press has no scene to return to and takes the fallback path in BackClicked.
        /// </summary>
        void ClearData()
        {
            //清除objectpool內的物件
            ObjectPoolSystem.ClearObjectPooling();

            //清除記憶體內的cache
            CacheManager.ClearAllMemoryCache(true);

            //停止所有檔案下載的動作
            FileDownloader.StopAllDownload();

            //清除訊息視窗（主要是圖片Alert）
            DataContainer.instance.ClearUserMessage();

            //back stack也需要清除
            backStack.Clear();
        }
    }
}
