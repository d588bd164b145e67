/*
 * Plain data holder of flags that tell the settings panel which toggles (controller, download all,
 * analytics, streaming) and which buttons (data policy, cookie notice, imprint) to show. Every
 * flag defaults to false.
 */
using UnityEngine;

namespace PanoramaVideoDemo.Model
{
    /// <summary>
    /// 控制選項頁面的資料Model
    /// </summary>
    public class SettingPanelDataModel
    {
        public SettingPanelDataModel() { }

        /// Controller開關的顯示選項
        public bool showOptionEnableController { get; set; }

        /// 下載所有影片和圖片的開關的顯示選項
        public bool showOptionEnableDownloadAll { get; set; }

        /// GoogleAnalytic開關的顯示選項
        public bool showOptionEnableGoogleAnalytic { get; set; }

        /// EnableStreaming開關的顯示選項
        public bool showOptionEnableStreaming { get; set; }

        /// Data Policy按鈕的顯示選項
        public bool showButtonDataPolicy { get; set; }

        /// cookie notice按鈕的顯示選項
        public bool showButtonCookieNotice { get; set; }

        /// Imprint按鈕的顯示選項
        public bool showButtonImprint { get; set; }
    }
}
