/*
 * Saved user preferences kept as UserSetting.json. Every public setting property compares the new
 * value with its private backing field and calls SettingChanged only on a real change.
 * SettingChanged raises OnSettingChangedEventInternal unless edit mode is on. SetEditing(true)
 * mutes those notices during a batch of edits, and SetEditing(false) sends a single one
 * afterwards. Both quality values pass through AppUtility.ConvertMediaQualityType on every set and
 * again after deserialization.
 */
using PanoramaVideoDemo.Analytics;
using System;
using System.IO;
using System.Runtime.Serialization;
using UnityEngine;

namespace PanoramaVideoDemo.Model.UserData
{
    /// <summary>
    /// 記錄使用者的設定資料，會存檔在persistentDataPath的JSON檔案內
    /// </summary>
    public class UserSettingData : SavableData<UserSettingData> {
        //===通知事件相關===
        public event Action OnSettingChangedEventInternal;
        /// <summary>
        /// Private, so Json.NET's default rules do not write it; a loaded object starts outside
        /// edit mode.
        /// </summary>
        private bool editMode = false;
        //=== 個人化設定 ===


        /// <summary>
        /// 設定的版本號碼
        /// Format: major#.sub#.minor#
        /// ex:1.0.0
        /// </summary>
        private string m_saveVersion;
        public string saveVersion {
            get { return m_saveVersion; }
            set {
                if (m_saveVersion != value)
                {
                    m_saveVersion = value;
                    SettingChanged();
                }
            }
        }

        /// <summary>
        /// 手機可以使用的最大影像格式大小
        /// </summary>
        private MediaQualityType m_maxVideoType;
        public MediaQualityType maxVideoType
        {
            get { return m_maxVideoType; }
            set
            {
                // The value is converted before the comparison, so the converted value is what
                // gets stored. Setting a value that converts to the current one raises no change.
                MediaQualityType resetVideoType = AppUtility.ConvertMediaQualityType(value);
                if (m_maxVideoType != resetVideoType) {
                    m_maxVideoType = resetVideoType;
                    SettingChanged();
                }
            }
        }

        /// <summary>
        /// VR模式在遊戲開始時是否開啟
        /// </summary>
        private bool m_vrModeEnableAtStart;
        public bool vrModeEnableAtStart
        {
            get { return m_vrModeEnableAtStart; }
            set
            {
                if (m_vrModeEnableAtStart != value)
                {
                    m_vrModeEnableAtStart = value;
                    SettingChanged();
                }
            }
        }

        /// <summary>
        /// 選項內的Enable controller是否要開啟
        /// </summary>
        private bool m_enableController;
        public bool enableController
        {
            get { return m_enableController; }
            set
            {
                if (m_enableController != value)
                {
                    m_enableController = value;
                    SettingChanged();
                }
            }
        }

        /// <summary>
        /// 選項內的Enable googleAnalytic是否要開啟
        /// </summary>
        private bool m_enableGoogleAnalytic;
        public bool enableGoogleAnalytic
        {
            get { return m_enableGoogleAnalytic; }
            set
            {
                if (m_enableGoogleAnalytic != value)
                {
                    m_enableGoogleAnalytic = value;
                    SettingChanged();
                }
            }
        }

        /// <summary>
        /// 選項內的Enable streaming是否要開啟
        /// </summary>
        private bool m_enableStreaming;
        public bool enableStreaming
        {
            get { return m_enableStreaming; }
            set
            {
                if (m_enableStreaming != value)
                {
                    m_enableStreaming = value;
                    SettingChanged();
                }
            }
        }

        /// <summary>
        /// 目前的影像品質選項
        /// 預設會是maxVideoSize
        /// </summary>
        private MediaQualityType m_streamingQuality;
        public MediaQualityType streamingQuality
        {
            get { return m_streamingQuality; }
            set
            {
                MediaQualityType resetVideoType = AppUtility.ConvertMediaQualityType(value);
                if (this.streamingQuality != resetVideoType) {
                    m_streamingQuality = resetVideoType;
                    SettingChanged();
                }
            }
        }

        /// <summary>
        /// 程式開始的時候是否要下載所有影片
        /// </summary>
        private bool m_enableDownloadAllMediaAtStart;
        public bool enableDownloadAllMediaAtStart
        {
            get { return m_enableDownloadAllMediaAtStart; }
            set
            {
                if (m_enableDownloadAllMediaAtStart != value)
                {
                    m_enableDownloadAllMediaAtStart = value;
                    SettingChanged();
                }
            }
        }

        /// <summary>
        /// 一開始的狀態是離線或者在線時處理的相關選項
        /// </summary>
        private bool m_hubValueInited;
        public bool hubValueInited
        {
            get { return m_hubValueInited; }
            set
            {
                if (m_hubValueInited != value)
                {
                    m_hubValueInited = value;
                    SettingChanged();
                }
            }
        }

        // === 非公開內容 ===
        /// <summary>
        /// 本機存放的檔案路徑
        /// </summary>
        public override string filePath
        {
            get { return Path.Combine(Application.persistentDataPath, "UserSetting.json"); }
        }

        //反序列化後要做的動作
        [OnDeserialized]
        public void OnDeserialized(StreamingContext context) {
            //將value拿去跟Device中的resolution類型做轉換，避免載入錯誤設定
            maxVideoType = AppUtility.ConvertMediaQualityType(maxVideoType);
            // Json.NET has already set both values through their converting setters; this converts
            // them again once all members are read. Change notices fired while loading reach no
            // handler, since a freshly deserialized object has no subscribers yet.
            streamingQuality = AppUtility.ConvertMediaQualityType(streamingQuality);
        }

        //將修改的使用者設定設定回預設的（通常在Edit Mode下會使用）
        public void SetToDefault()
        {
            //個人化設定預設
            enableController = true;
            // Each assignment here may raise its own change notice; call SetEditing(true) first to
            // get only one.
            enableStreaming = true;
            enableGoogleAnalytic = false;
            streamingQuality = MediaQualityType.resFullHD;

            //根據最大容量重新設定Q值
            if (maxVideoType == MediaQualityType.resHD) {
                // Example: with maxVideoType resHD, streamingQuality ends as resHD rather than
                // resFullHD; any other maximum keeps resFullHD, both then passed through the
                // converter.
                streamingQuality = MediaQualityType.resHD;
            }

            //是否下載視訊
            enableDownloadAllMediaAtStart = false;

            //是否使用VR模式
            vrModeEnableAtStart = false;

            if (saveVersion == null) {
                // Only a missing version is replaced; an existing version string is kept.
                saveVersion = string.Empty;
            }
        }

        //從一個相同Model設定來設定各種資料
        public void SetValueFromSettingData(UserSettingData newData) {
            // maxVideoType, saveVersion and hubValueInited are not copied, so this object keeps
            // its own device limit, version and hub flag.
            vrModeEnableAtStart = newData.vrModeEnableAtStart;
            enableController = newData.enableController;
            enableGoogleAnalytic = newData.enableGoogleAnalytic;
            enableStreaming = newData.enableStreaming;

            streamingQuality = newData.streamingQuality;
            // Compares the underlying enum values: a copied quality below this object's
            // maxVideoType is raised to it.
            if (streamingQuality < maxVideoType) {
                streamingQuality = maxVideoType;
            }

            enableDownloadAllMediaAtStart = newData.enableDownloadAllMediaAtStart;
        }

        //將版本TAG的前兩段合併成數字，例如3.3.5 =>33
        public int GetMainVersionNumber() {
            if (string.IsNullOrEmpty(saveVersion) || !saveVersion.Contains(".")) {
                // Covers null, empty and dotless versions such as "3".
                return 0;
            }

            string[] cutText = saveVersion.Split('.');
            // Example: "1.10.2" gives "1" + "10" = 110, and "2.0" gives 20.
            return int.Parse(cutText[0] + cutText[1]);
        }


        public void SetEditing(bool newEditMode) {
            //修改值(布林值)等於出現改變
            editMode = newEditMode;

            //不是EditMode(編輯完成)的時候才通知事件(減少通知)
            if (!editMode) {
                // Leaving edit mode raises one notice even if no value changed during the edit.
                SettingChanged();
            }
        }

        //通知Setting物件值有更動
        private void SettingChanged() {
            if (editMode) {
                // Changes made while editing are not queued; SetEditing(false) sends one general
                // notice for them.
                return;
            }

            if (OnSettingChangedEventInternal != null) {
                // Handlers are not told which setting changed.
                OnSettingChangedEventInternal();
            }
        }
    }
}
