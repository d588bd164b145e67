namespace PanoramaVideoDemo.Model
{
    /// <summary>
    /// Temporary data that will be loaded in App initialization (main menu) for displaying and choosing hubs.
    /// </summary>
    public class HubInfoModel
    {
        #region Properties
        public string hubName { get; set; }
        public string iconUrl { get; set; }
        public AppSettingModel apiSetting { get; set; }
        public HubSettingModel hubSetting { get; set; }
        #endregion

        #region Constructors
        public HubInfoModel() { }
        #endregion

        #region Methods
        public override string ToString()
        {
            return hubName + " url=" + apiSetting.apiUrl;
        }
        #endregion
    }
}
