/*
 * Drives a settings panel whose toggles and quality dropdown write directly into the shared user
 * setting data. ReloadContent reads that data back into the controls, detaching listeners first so
 * that setting control values does not echo into the data, then reattaching them.
 * SetSettingPanelData decides which option groups are visible and fills the dropdown from the
 * quality-name table. It should run before ReloadContent so the stored quality can be matched to a
 * dropdown index. An overlay blocks the other options while the dropdown is open, and one reused
 * text overlay shows the imprint, privacy policy and cookie notice texts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GalvaRio.ExComponent;
using GalvaRio.UI;
using GalvaRio.CustomInput;
using GalvaRio.CustomInput.Wrapper;
using PanoramaVideoDemo.Model.UserData;
using PanoramaVideoDemo.MediaInteractive.BasicElement;
using PanoramaVideoDemo.Model;

namespace PanoramaVideoDemo.UserSetting
{
    public class UserSettingPanel : MonoBehaviour
    {
        [Header("Panel")]
        public Button closeButton;
        /// <summary>
        /// When true, a reset copies the hub's default user settings. When false, it copies a new
        /// UserSettingData set to its defaults.
        /// </summary>
        public bool useHubDefaultSetting = true;

        [SerializeField]
        private RectTransform rectTransform;

        [Header("Options")]
        [SerializeField]
        private GameObject controllerGroup;
        [SerializeField]
        private Toggle controllerToggle;
        [SerializeField]
        private GameObject googleAnalyticGroup;
        [SerializeField]
        private Toggle googleAnalyticToggle;

        [SerializeField]
        private GameObject streamingGoup;
        [SerializeField]
        private Toggle streamingToggle;
        [SerializeField]
        private GameObject streamQualityGroup;
        [SerializeField]
        private RayInputReaction streamQualityRayReaction;
        [SerializeField]
        private Dropdown streamQualityDropdown;
        /// <summary>
        /// Used to collapse the dropdown list whenever the blocker is turned off.
        /// </summary>
        [SerializeField]
        private DropdownWrapper streamQualityDropdownWrapper;

        [SerializeField]
        private GameObject downloadAllGroup;
        [SerializeField]
        private Toggle downloadAllToggle;

        [SerializeField]
        private GameObject resetSettingGroup;
        [SerializeField]
        private Button resetSettingButton;

        [SerializeField]
        private GameObject imprintGroup;
        [SerializeField]
        private Button imprintButton;

        [SerializeField]
        private GameObject privacyPolicyGroup;
        [SerializeField]
        private Button privacyPolicyButton;

        [SerializeField]
        private GameObject cookieNoticeGroup;
        [SerializeField]
        private Button cookieNoticeButton;

        [Header("Option Blocker")]
        [SerializeField]
        private GameObject blockOverlayGO;
        [SerializeField]
        private RayInputReaction blockPanelReaction;


        [Header("Text Overlay")]
        [SerializeField]
        private TextBoxScrollUIView textUIPrefab;
        /// <summary>
        /// Single overlay created in Awake and reused for all three texts. It stays hidden until
        /// one of the text buttons opens it.
        /// </summary>
        private TextBoxScrollUIView textUIsIntance;

        /// <summary>
        /// Optional component. When it is absent, RefreshInfo does nothing.
        /// </summary>
        private ObjectInfo objectInfo;

        private SettingPanelDataModel settingPanelData;
        /// <summary>
        /// Parallel to qualityOptionList: the entry at index i in both lists refers to the same
        /// quality, so a dropdown value maps directly to a MediaQualityType.
        /// </summary>
        private List<Dropdown.OptionData> streamQualityDropdownOptionList = new List<Dropdown.OptionData>();
        private List<MediaQualityType> qualityOptionList = new List<MediaQualityType>();
        /// <summary>
        /// Display names for each quality. The order in which keys come out of this dictionary sets
        /// the dropdown order.
        /// </summary>
        private Dictionary<MediaQualityType, string> readableQualityDict = new Dictionary<MediaQualityType, string>()
        {
            { MediaQualityType.res4k, "4K (UHD)" },
            { MediaQualityType.res3k, "3K" },
            { MediaQualityType.resFullHD, "1080P (FHD)" },
            { MediaQualityType.resHD, "720P (HD)" },
        };

        private void Awake()
        {
            // Confirming the quality dropdown with the ray shows the blocker. Confirming on the
            // blocker hides it and collapses the list.
            streamQualityRayReaction.onConfirmEvent.AddListener(EnableDropDownBlocker);
            blockPanelReaction.onConfirmEvent.AddListener(DisableDropDownBlocker);
            SetupTextUI();
            imprintButton.onClick.AddListener(OpenImprint);
            privacyPolicyButton.onClick.AddListener(OpenPrivacyPolicy);
            cookieNoticeButton.onClick.AddListener(OpenCookieNotice);
            resetSettingButton.onClick.AddListener(ResetSetting);

            // Listeners are attached once here. ReloadContent removes them and adds them back
            // around its own value writes.
            ApplyListener();

            objectInfo = GetComponent<ObjectInfo>();
        }

        private void SetupTextUI()
        {
            textUIsIntance = Instantiate(textUIPrefab, this.transform, false);
            Vector2 sizeDelta = rectTransform.sizeDelta;
            // Sizes the overlay to match the panel, truncating to whole numbers; for example, a
            // sizeDelta of 800.6 by 600.2 gives a box of 800 by 600.
            textUIsIntance.SetBoxSize((int)sizeDelta.x, (int)sizeDelta.y);
            textUIsIntance.SetBackgroundColor(Color.black);
            textUIsIntance.SetTitleTextColor(Color.white);
            textUIsIntance.SetContentTextColor(Color.white);
            textUIsIntance.transform.localPosition = new Vector3(0, 0, -10);
            // A close request from the overlay hides it and resets its scroll.
            textUIsIntance.CloseRequestEvent += CloseTextOverlay;
            textUIsIntance.gameObject.SetActive(false);
        }

        private void Start()
        {
            RefreshInfo();
        }

        /// <summary>
        /// Must call after the canvas updated
        /// </summary>
        public void ApplySize(RectTransform sourceTransform)
        {
            // Copies only the height from sourceTransform and keeps the panel width. For example,
            // a panel of 800x400 with a source height of 900 becomes 800x900, and an existing
            // overlay is resized to match.
            if (rectTransform == null)
            {
                rectTransform = GetComponent<RectTransform>();
            }
            rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, sourceTransform.sizeDelta.y);
            if (textUIsIntance != null)
            {
                Vector2 sizeDelta = rectTransform.sizeDelta;
                textUIsIntance.SetBoxSize((int)sizeDelta.x, (int)sizeDelta.y);
            }
        }

        private void ApplyListener()
        {
            controllerToggle.onValueChanged.AddListener(ChangeSetting_Controller);
            googleAnalyticToggle.onValueChanged.AddListener(ChangeSetting_GoogleAnalytic);
            streamingToggle.onValueChanged.AddListener(ChangeSetting_Streaming);
            streamQualityDropdown.onValueChanged.AddListener(ChangeSetting_StreamQuality);
            downloadAllToggle.onValueChanged.AddListener(ChangeSetting_DownloadAllMedia);
            // Only ModifiedDropdownUI raises show and hide events. With a plain Dropdown, the
            // blocker is hidden only by the blocker confirm or a value change.
            if(streamQualityDropdown is ModifiedDropdownUI)
            {
                ((ModifiedDropdownUI)streamQualityDropdown).OnDropdownShowEvent += DropdownShowChanged;
            }
        }

        /// <summary>
        /// Mirrors ApplyListener exactly, so that each handler is attached at most once after a
        /// reload.
        /// </summary>
        private void RemoveListener()
        {
            controllerToggle.onValueChanged.RemoveListener(ChangeSetting_Controller);
            googleAnalyticToggle.onValueChanged.RemoveListener(ChangeSetting_GoogleAnalytic);
            streamingToggle.onValueChanged.RemoveListener(ChangeSetting_Streaming);
            streamQualityDropdown.onValueChanged.RemoveListener(ChangeSetting_StreamQuality);
            downloadAllToggle.onValueChanged.RemoveListener(ChangeSetting_DownloadAllMedia);
            ModifiedDropdownUI dp = streamQualityDropdown as ModifiedDropdownUI;
            if (dp != null)
            {
                dp.OnDropdownShowEvent -= DropdownShowChanged;
            }
        }

        public void SetSettingPanelData(SettingPanelDataModel newData)
        {
            settingPanelData = newData;
            // The controller option appears only when the data allows it and a controller device
            // exists. The analytics option is also hidden on Android for the one XRSystemType
            // value checked here, whatever the data says.
            controllerGroup.SetActive(settingPanelData.showOptionEnableController && VRSystem.VRSystemManager.xrControllerDevice != VRSystem.XRControllerDeviceType.None);
            googleAnalyticGroup.SetActive(settingPanelData.showOptionEnableGoogleAnalytic && !(GalvaRio.PlatformSpec.IsAndroid() && VRSystem.VRSystemManager.xrSystem == VRSystem.XRSystemType.Oculus));
            downloadAllGroup.SetActive(settingPanelData.showOptionEnableDownloadAll);
            imprintGroup.SetActive(settingPanelData.showButtonImprint);
            privacyPolicyGroup.SetActive(settingPanelData.showButtonDataPolicy);
            cookieNoticeGroup.SetActive(settingPanelData.showButtonCookieNotice);
            streamingGoup.SetActive(settingPanelData.showOptionEnableStreaming);

            // Both lists are rebuilt on every call, so they stay index-aligned and repeated calls
            // never duplicate entries.
            streamQualityDropdownOptionList.Clear();
            qualityOptionList.Clear();
            foreach(MediaQualityType item in readableQualityDict.Keys)
            {
                streamQualityDropdownOptionList.Add(new Dropdown.OptionData(readableQualityDict[item]));
                qualityOptionList.Add(item);
            }

            streamQualityDropdown.options = streamQualityDropdownOptionList;
        }

        public void ReloadContent()
        {
            // Closes any open dropdown blocker and text overlay before loading values into the
            // controls.
            DisableDropDownBlocker();
            CloseTextOverlay();
            RemoveListener();

            // These assignments fire no data setters, because the listeners were removed just
            // above.
            controllerToggle.isOn = DataContainer.instance.userSettingData.enableController;
            googleAnalyticToggle.isOn = DataContainer.instance.userSettingData.enableGoogleAnalytic;
            streamingToggle.isOn = DataContainer.instance.userSettingData.enableStreaming;
            downloadAllToggle.isOn = DataContainer.instance.userSettingData.enableDownloadAllMediaAtStart;
            // Set by hand because the streaming listener that normally does this is detached at
            // this point.
            streamQualityGroup.SetActive(streamingToggle.isOn);
            // A stored quality not in the list falls back to index 0 and is written back into the
            // data. If the lists are still empty, ChangeSetting_StreamQuality stores resFullHD
            // instead.
            if (qualityOptionList.Contains(DataContainer.instance.userSettingData.streamingQuality))
            {
                streamQualityDropdown.value = qualityOptionList.IndexOf(DataContainer.instance.userSettingData.streamingQuality);
            }
            else
            {
                streamQualityDropdown.value = 0;
                ChangeSetting_StreamQuality(0);
            }

            // Removing the handler before adding it keeps exactly one RefreshInfo subscription,
            // however often this method runs.
            DataContainer.instance.userSettingData.OnSettingChangedEventInternal -= RefreshInfo;
            DataContainer.instance.userSettingData.OnSettingChangedEventInternal += RefreshInfo;

            ApplyListener();

            if(!DataContainer.instance.userSettingData.hubValueInited)
            {
                DataContainer.instance.userSettingData.hubValueInited = true;
            }
        }

        private void EnableDropDownBlocker()
        {
            SetSettingBlocker(true);
        }

        /// <summary>
        /// Any close of the dropdown list hides the blocker. Opening does nothing here, because the
        /// ray confirm already showed it.
        /// </summary>
        private void DropdownShowChanged(bool show)
        {
            if (!show)
            {
                DisableDropDownBlocker();
            }
        }

        private void DisableDropDownBlocker()
        {
            SetSettingBlocker(false);
            // Also collapses the dropdown list, so confirming on the blocker closes the list too.
            streamQualityDropdownWrapper.SetShowDropdownList(false);
        }

        private void SetSettingBlocker(bool enable)
        {
            blockOverlayGO.SetActive(enable);
        }

        private void ChangeSetting_Controller(bool newValue)
        {
            DataContainer.instance.userSettingData.enableController = newValue;
        }

        private void ChangeSetting_GoogleAnalytic(bool newValue)
        {
            DataContainer.instance.userSettingData.enableGoogleAnalytic = newValue;
        }

        private void ChangeSetting_Streaming(bool newValue)
        {
            DataContainer.instance.userSettingData.enableStreaming = newValue;
            streamQualityGroup.SetActive(newValue);
        }

        /// <summary>
        /// Maps the dropdown index to a quality through the parallel list; for example, index 2
        /// gives the third key from the dictionary. With empty lists it stores resFullHD, then
        /// closes the blocker because a choice ends the dropdown interaction.
        /// </summary>
        private void ChangeSetting_StreamQuality(int dropdownValue)
        {
            if(qualityOptionList.Count > 0)
            {
                DataContainer.instance.userSettingData.streamingQuality = qualityOptionList[dropdownValue];
            }
            else
            {
                DataContainer.instance.userSettingData.streamingQuality = MediaQualityType.resFullHD;
            }
            Debug.Log("UserSettingPanel.ChangeSetting_StreamQuality() set streamingQuality to " + DataContainer.instance.userSettingData.streamingQuality);
            DisableDropDownBlocker();
        }

        private void ChangeSetting_DownloadAllMedia(bool newValue)
        {
            DataContainer.instance.userSettingData.enableDownloadAllMediaAtStart = newValue;
            // Enabling this outside the scene named here asks whether to restart the hub.
            // Confirming calls RestartHub, while cancelling keeps the new value stored. Disabling
            // it shows no dialog.
            if (newValue)
            {
                string currentScene = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
                if (!currentScene.Equals("05ProjectLibrary"))
                {
                    UI.PersistantCanvas.ShowSimpleDialog(
                        GalvaRio.LocalizeReader.GetString("Setting_Download_All_Dialog"),
                        true,
                            delegate (bool isOk)
                            {
                                if (isOk)
                                {
                                    NavigationManager.RestartHub();
                                }
                            },
                        null,
                        null
                    );
                }
            }
        }

        private void ResetSetting()
        {
            // The bulk copy sits between SetEditing(true) and SetEditing(false). ReloadContent
            // then pushes the new values into the controls.
            DataContainer.instance.userSettingData.SetEditing(true);
            if(useHubDefaultSetting)
            {
                DataContainer.instance.userSettingData.SetValueFromSettingData(DataContainer.instance.hubSetting.defaultUserSettingData);
            }
            else
            {
                UserSettingData newUserSettingData = new UserSettingData();
                newUserSettingData.SetToDefault();
                DataContainer.instance.userSettingData.SetValueFromSettingData(newUserSettingData);
            }
            DataContainer.instance.userSettingData.SetEditing(false);
            ReloadContent();
        }

        private void OpenImprint()
        {
            // The scroll is reset before new text is set. All three document buttons follow this
            // same pattern.
            textUIsIntance.ResetScrollbar();
            OpenTextOverlay(GalvaRio.LocalizeReader.GetString("App_Imprint"), DataContainer.instance.hubSetting.imprint);
        }

        private void OpenPrivacyPolicy()
        {
            textUIsIntance.ResetScrollbar();
            OpenTextOverlay(GalvaRio.LocalizeReader.GetString("App_PrivacyPolicy"), DataContainer.instance.hubSetting.dataPolicy);
        }

        private void OpenCookieNotice()
        {
            textUIsIntance.ResetScrollbar();
            OpenTextOverlay(GalvaRio.LocalizeReader.GetString("App_CookieNotice"), DataContainer.instance.hubSetting.cookieNotice);
        }

        /// <summary>
        /// Sets the title and body text and shows the overlay; the callers pass a localized title
        /// and a body taken from the hub settings.
        /// </summary>
        private void OpenTextOverlay(string newTitle, string newDetail)
        {
            textUIsIntance.SetText(newTitle, newDetail);
            textUIsIntance.gameObject.SetActive(true);
        }

        private void CloseTextOverlay()
        {
            textUIsIntance.gameObject.SetActive(false);
            textUIsIntance.ResetScrollbar();
        }

        /// <summary>
        /// Pushes a snapshot of all user setting values to ObjectInfo as name=value strings. It
        /// runs at Start and on every internal setting change once ReloadContent has subscribed it.
        /// </summary>
        private void RefreshInfo()
        {
            if (objectInfo == null)
            {
                return;
            }

            objectInfo.SetInfo(true,
                String.Format("maxVideoType={0}", DataContainer.instance.userSettingData.maxVideoType),
                String.Format("vrModeEnableAtStart={0}", DataContainer.instance.userSettingData.vrModeEnableAtStart),
                String.Format("enableController={0}", DataContainer.instance.userSettingData.enableController),
                String.Format("enableGoogleAnalytic={0}", DataContainer.instance.userSettingData.enableGoogleAnalytic),
                String.Format("enableStreaming={0}", DataContainer.instance.userSettingData.enableStreaming),
                String.Format("streamingQuality={0}", DataContainer.instance.userSettingData.streamingQuality),
                String.Format("enableDownloadAllMediaAtStart={0}", DataContainer.instance.userSettingData.enableDownloadAllMediaAtStart),
                String.Format("hubValueInited={0}", DataContainer.instance.userSettingData.hubValueInited)
            );
        }
    }

}//ns
