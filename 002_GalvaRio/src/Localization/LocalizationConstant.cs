namespace GalvaRio.Localization
{
    /// <summary>
    /// Constant strings for localization
    /// 國際化(本地語系對應處理)常用使用名稱
    /// </summary>
    public static class LocalizationConstant
    {
        /// <summary>
        /// German locale
        /// </summary>
        public const string German = "de-DE";

        /// <summary>
        /// English locale
        /// </summary>
        public const string English = "en-US";

        /// <summary>
        /// 在Localization資料夾
        /// </summary>
        public const string LOCALIZATION_FOLDER = "Localization";

        /// <summary>
        /// LocalizationList名稱
        /// </summary>
        public const string LOCALIZATION_FILE_LIST = "LocalizationList";
    }
}
