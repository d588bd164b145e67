/*
 * Carries the attribute fields for every hotspot kind, grouped by the summary comments, and builds
 * the app-side models that quiz, menu and settings hotspots need. After deserialization, the start
 * time in seconds is converted to milliseconds. The Create methods map fields onto
 * HotspotData_Quiz, SceneMenuDataModel and SettingPanelDataModel. ApiSceneHotspotModel calls these
 * builders and relies on the answer and menu element orders being kept.
 */
using GalvaRio;
using Newtonsoft.Json;
using PanoramaVideoDemo.MediaInteractive.Hotspot;
using PanoramaVideoDemo.Service;
using PanoramaVideoDemo.UI;
using System.ComponentModel;
using System.Runtime.Serialization;
using UnityEngine;

namespace PanoramaVideoDemo.Model.ApiV5
{
    /// <summary>
    /// The hotspot attributes model of the API
    /// </summary>
    public class ApiSceneHotspotAttributeModel
    {
        public string colorTheme { get; set; }
        public bool pauseVideo { get; set; }
        /// <summary>
        /// For all types
        /// </summary>
        public int targetMediaId { get; set; }
        public float startTime { get; set; }
        /// <summary>
        /// Derived from startTime in OnDeserialized; it is not read from JSON.
        /// </summary>
        [JsonIgnore]
        public int startTimeMS { get; set; }
        /// <summary>
        /// For imageBox, videoBox
        /// </summary>
        public string title { get; set; }
        public string content { get; set; }
        /// <summary>
        /// The Url fields hold media ids as integers, not addresses. With NullValueHandling.Ignore
        /// a JSON null leaves them at 0, as a missing key does.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public int audioUrl { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public int videoUrl { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public int imgUrl { get; set; }
        public bool audioLoop { get; set; }
        /// <summary>
        /// When volume is missing from the JSON, Populate sets it to the DefaultValue of 100
        /// instead of 0.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate), DefaultValue(100)]
        public int volume { get; set; }
        public int sizeValue { get; set; }
        public bool dontSpatialize { get; set; }
        /// <summary>
        /// For webPage
        /// </summary>
        public string url { get; set; }
        /// <summary>
        /// For quiz
        /// </summary>
        public string hotspotBackgroundColor { get; set; }
        public string questionBackgroundColor { get; set; }
        public string questionText { get; set; }
        public int questionTextSize { get; set; }
        public int questionBoxSize { get; set; }
        public string questionTextColor { get; set; }
        public string answerBackgroundDefaultColor { get; set; }
        public string answerBackgroundActiveColor { get; set; }
        public string answerBackgroundRightColor { get; set; }
        public string answerBackgroundWrongColor { get; set; }
        public string layout { get; set; }
        public int answerTextSize { get; set; }
        public string answerTextColor { get; set; }
        public int answerBoxSize { get; set; }
        public int resolveTime { get; set; }
        public int showResultTime { get; set; }
        public bool shuffleAnswers { get; set; }
        public ApiHotspotModel_QuizAnswer[] answers { get; set; }
        public ApiHotspotModel_QuizSceneMediaLink mediaLinkRight { get; set; }
        public ApiHotspotModel_QuizSceneMediaLink mediaLinkWrong { get; set; }
        public ApiSceneHotspotMenuElementModel[] elements { get; set; }
        /// <summary>
        /// For menu
        /// </summary>
        public string template { get; set; }
        public bool randomOrder { get; set; }
        public bool hideItemsAfterPlay { get; set; }
        public int maxItems { get; set; }
        /// <summary>
        /// Integer jump action for the end of the menu, decoded by ApiModelUtility: -1 means back,
        /// 0 means none, and other values are a forward target.
        /// </summary>
        public int endActionOverride { get; set; }

        public bool showController { get; set; }
        public bool showDownloadAll { get; set; }
        public bool showGoogleAnalytic { get; set; }
        public bool showStreaming { get; set; }
        public bool showDataPolicy { get; set; }
        public bool showCookieNotice { get; set; }
        public bool showImprint { get; set; }

        [OnDeserialized]
        public void OnDeserialized(StreamingContext context)
        {
            // The cast truncates toward zero: 2.5 s gives 2500 ms, and 1.0004 s gives 1000 ms.
            startTimeMS = (int)(startTime * 1000);
        }

        /// <summary>
        /// Requires answers to be non-null. Answers are appended in array order, so index i in the
        /// result matches answers[i], which ApiSceneHotspotModel uses to attach answer audio.
        /// </summary>
        public HotspotData_Quiz CreateQuizHotspotData()
        {
            HotspotData_Quiz quizData = new HotspotData_Quiz();
            quizData.questionText.text = questionText;
            quizData.questionText.textColor = questionTextColor.ParseHtmlString();
            quizData.questionText.textFieldWidth = questionBoxSize;
            quizData.questionText.textSize = questionTextSize;
            quizData.questionText.textBackgroundColor = questionBackgroundColor.ParseHtmlString();
            for (int i = 0; i < answers.Length; i++)
            {
                HotspotData_Quiz.AnswerContent ac = new HotspotData_Quiz.AnswerContent();
                ac.text = answers[i].text;
                ac.isCorrect = answers[i].correct;
                quizData.answers.Add(ac);
            }
            // The layout is always horizontal here; the layout string from the API is not
            // consulted.
            quizData.layout = UILayoutMode.Horizontal;
            // resolveTime and showResultTime are copied into the Ms fields without scaling, unlike
            // startTime.
            quizData.resolveTimeMs = resolveTime;
            quizData.showResultTimeMs = showResultTime;
            quizData.shuffleAnswers = shuffleAnswers;
            quizData.answerStyle.textColor = answerTextColor.ParseHtmlString();
            quizData.answerStyle.textSize = answerTextSize;
            quizData.answerStyle.textFieldWidth = answerBoxSize;
            quizData.answerStyle.activeBackgroundColor = answerBackgroundActiveColor.ParseHtmlString();
            quizData.answerStyle.textBackgroundColor = answerBackgroundDefaultColor.ParseHtmlString();
            quizData.answerStyle.rightBackgroundColor = answerBackgroundRightColor.ParseHtmlString();
            quizData.answerStyle.wrongBackgroundColor = answerBackgroundWrongColor.ParseHtmlString();

            return quizData;
        }

        /// <summary>
        /// Converts each element in order, so result index i comes from elements[i]; elements must
        /// be non-null. An endActionOverride of 0 produces a null end command.
        /// </summary>
        public SceneMenuDataModel CreateMenuDataModel()
        {
            MenuElementItemDataModel[] elements = new MenuElementItemDataModel[this.elements.Length];
            for (int i = 0; i < elements.Length; i++)
            {
                elements[i] = this.elements[i].CreateMenuElement();
            }

            return new SceneMenuDataModel(elements, template, randomOrder, maxItems, hideItemsAfterPlay, ApiModelUtility.ApiSceneJumpActionIntToCmdModel(endActionOverride));
        }
        /// <summary>
        /// Copies the seven visibility flags one-to-one into the panel model.
        /// </summary>
        public SettingPanelDataModel CreateSettingPanelData()
        {
            return new SettingPanelDataModel()
            {
                showOptionEnableController = showController,
                showOptionEnableDownloadAll = showDownloadAll,
                showOptionEnableGoogleAnalytic = showGoogleAnalytic,
                showOptionEnableStreaming = showStreaming,
                showButtonDataPolicy = showDataPolicy,
                showButtonCookieNotice = showCookieNotice,
                showButtonImprint = showImprint
            };
        }
    }
    /// <summary>
    /// One quiz answer; audioUrl is a media id and is 0 when absent or null.
    /// </summary>
    public class ApiHotspotModel_QuizAnswer
    {
        public string text { get; set; }
        public bool correct { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public int audioUrl { get; set; }
    }
    public class ApiHotspotModel_QuizSceneMediaLink
    {
        public string targetMediaId { get; set; }
        public int startTime { get; set; }
    }
}
