/*
 * Data of a hotspot, converted from the API by ApiSceneHotspotModel and kept in the scene data
 * (MediaInteractionDataModel.miAdditionalData, saved as JSON). The parameterless constructors
 * create the object members, so the converters can fill them in place.
 */
using System.Collections.Generic;
using UnityEngine;
using PanoramaVideoDemo.Model;
using PanoramaVideoDemo.UI;

namespace PanoramaVideoDemo.MediaInteractive.Hotspot
{
    /// <summary>
    /// The API hotspot type; its name is also the interaction type (miType).
    /// </summary>
    public enum HotspotType
    {
        imageBox,
        videoBox,
        menu,
        quiz,
        settings,
        externalLink,
        media,
        mediaLink,
    }

    public enum HotspotTriggerType
    {
        instant,
        gazeDelay,
        gazeTime,
    }

    public enum HotspotLabelShowType
    {
        notShow,
        show,
        onHover,
    }

    public enum HotspotColorTheme
    {
        Light,
    }

    public class HotspotData
    {
        public HotspotType type;
        public string label;
        public HotspotLabelShowType labelShow;
        public HotspotTriggerType markerTrigger;
        public bool autoplay;
        public bool hideCloseButton;
        public bool pauseVideo;
        public string webUrl;
        public string textTitle;
        public string textContent;
        public HotspotColorTheme colorTheme;
        public int contentSize;
        public int markerIconSourceId;
        public int imgSourceId;
        public TargetSceneEntryModel sceneEntry;
        public AudioContentModel audioContent;
        public VideoContentModel videoContent;

        public HotspotData()
        {
            sceneEntry = new TargetSceneEntryModel();
            audioContent = new AudioContentModel();
            videoContent = new VideoContentModel();
        }
    }

    public class HotspotData_Quiz
    {
        public TextContentModel questionText;
        public List<AnswerContent> answers;
        public UILayoutMode layout;
        public int resolveTimeMs;
        public int showResultTimeMs;
        public bool shuffleAnswers;
        public AnswerStyle answerStyle;

        public HotspotData_Quiz()
        {
            questionText = new TextContentModel();
            answers = new List<AnswerContent>();
            answerStyle = new AnswerStyle();
        }

        public class AnswerContent
        {
            public string text;
            public bool isCorrect;
            public int audioSourceId;
        }

        /// <summary>
        /// Text style of the answers, with the background colours of an answer while active and after being resolved.
        /// </summary>
        public class AnswerStyle : TextContentModel
        {
            public Color activeBackgroundColor { get; set; }
            public Color rightBackgroundColor { get; set; }
            public Color wrongBackgroundColor { get; set; }
        }
    }
}
