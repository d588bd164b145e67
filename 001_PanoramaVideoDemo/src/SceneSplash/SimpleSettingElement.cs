/*
 * Places a user settings panel inside this element and shows or hides it through a
 * HotspotOnOffAnimation. Awake creates the panel under this transform, hands its RectTransform to
 * the switcher, starts it hidden and connects the open and close buttons. Start then fills the
 * panel with controller, download-all and streaming options and marks the hub values as
 * initialised.
 */
using PanoramaVideoDemo.Model;
using PanoramaVideoDemo.MediaInteractive.Hotspot;
using PanoramaVideoDemo.SceneSplash;
using PanoramaVideoDemo.UserSetting;
using UnityEngine;
using UnityEngine.UI;

namespace PanoramaVideoDemo.SceneSplash
{
	public class SimpleSettingElement : MonoBehaviour
	{
        [SerializeField]
        private UserSettingPanel settingPanelPrefab;
        [SerializeField]
        private Button openSettingButton;

        [SerializeField]
        private HotspotOnOffAnimation contentSwitcher;

        private UserSettingPanel settingPanelInstance;

        private RectTransform boxRectTransform;
        private Button closeButton;

        protected void Awake()
        {
            openSettingButton.onClick.AddListener(ActivateContent);

            // The panel is created as a child without keeping its world position, and its local
            // position and scale are reset just below so that it sits centred at its normal size
            // inside this element.
            settingPanelInstance = Instantiate(settingPanelPrefab, this.transform, false);
            this.closeButton = settingPanelInstance.closeButton;

            boxRectTransform = settingPanelInstance.GetComponent<RectTransform>();
            boxRectTransform.localPosition = Vector3.zero;
            boxRectTransform.localScale = Vector3.one;
            // The switcher must get the box before the first Switch call. This first call passes
            // true as its second argument, unlike the open and close calls.
            contentSwitcher.SetContentBox(boxRectTransform);
            contentSwitcher.Switch(false, true);

            // The close button belongs to the panel just created, so it can only be connected
            // after the panel is instantiated.
            closeButton.onClick.AddListener(DeactivateContent);
        }

        void Start()
        {
            SettingPanelDataModel setData = new SettingPanelDataModel();
            setData.showOptionEnableController = true;
            setData.showOptionEnableDownloadAll = true;
            setData.showOptionEnableStreaming = true;

            // Set before SetSettingPanelData, so the panel is configured without the hub default
            // settings.
            settingPanelInstance.useHubDefaultSetting = false;

            settingPanelInstance.SetSettingPanelData(setData);

            if (! DataContainer.instance.userSettingData.hubValueInited)
            {
                DataContainer.instance.userSettingData.hubValueInited = true;
            }
        }

        public void ActivateContent()
        {
            contentSwitcher.Switch(true, false);
            // Reloaded on every opening, so the panel shows the current settings each time.
            settingPanelInstance.ReloadContent();
        }

        public void DeactivateContent()
        {
            contentSwitcher.Switch(false, false);
        }
    }
}
