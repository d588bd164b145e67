/*
 * Scrollable text box that lays out content as one Text per paragraph. SetText splits the content
 * on newlines. The first paragraph goes into the template Text, and each further one into a clone
 * of it under contentParent. The clones are tracked in contentTextList so ClearContent, ResetValue
 * and SetContentTextColor can reach them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace PanoramaVideoDemo.MediaInteractive.BasicElement
{
    public class TextBoxScrollUIView : BaseBoxUIView
    {
        [Header("TextBoxUIView")]
        [SerializeField]
        protected Image textBackground = null;

        [SerializeField] private Text titleText = null;
        [SerializeField] private RectTransform contentParent = null;
        [SerializeField] private Text contentTextInitInstance = null;
        [SerializeField] private ScrollRect boxScrollRect = null;

        /// <summary>
        /// Holds only the clones; the template itself is never destroyed.
        /// </summary>
        private List<Text> contentTextList = new List<Text>();

        public override void ResetValue()
        {
            base.ResetValue();
            // Scrolls back to the top so a reused box does not open in the middle of its text.
            ResetScrollbar();

            foreach (Text textComponent in contentTextList)
            {
                if (textComponent != null && textComponent.gameObject != null)
                {
                    Destroy(textComponent.gameObject);
                }
            }

            contentTextList.Clear();
            titleText.text = string.Empty;
            contentTextInitInstance.text = string.Empty;

            titleText.gameObject.SetActive(true);
        }

        public void SetEnableTitle(bool enableTitle)
        {
            titleText.gameObject.SetActive(enableTitle);
        }

        public void SetBackgroundColor(Color newColor)
        {
            textBackground.color = newColor;
        }

        public void SetTitleTextColor(Color newColor)
        {
            titleText.color = newColor;
        }

        public void SetContentTextColor(Color newColor)
        {
            // Colouring the template first means later clones, copied from it, start with the new
            // colour.
            contentTextInitInstance.color = newColor;

            foreach (Text textComponent in contentTextList)
            {
                if (textComponent != null)
                {
                    textComponent.color = newColor;
                }
            }
        }

        public void ClearContent()
        {
            foreach (Text textComponent in contentTextList)
            {
                if (textComponent != null && textComponent.gameObject != null)
                {
                    Destroy(textComponent.gameObject);
                }
            }
            contentTextList.Clear();
        }

        public void SetText(string newTitleStr, string newContentStr)
        {
            // Old clones are destroyed first so paragraphs do not pile up across calls.
            ClearContent();

            titleText.text = newTitleStr;

            if (newContentStr == null)
            {
                newContentStr = string.Empty;
            }

            // Null becomes empty and both ends are trimmed, so surrounding newlines give no blank
            // first or last paragraph. Example: content A\nB\nC puts A in the template and adds
            // two clones for B and C. An empty string leaves the template empty and adds no
            // clones.
            newContentStr = newContentStr.Trim();

            var firstParagraphSet = false;

            var paragraphs = newContentStr.Split('\n');

            foreach (var paragraph in paragraphs)
            {
                if (!firstParagraphSet)
                {
                    contentTextInitInstance.text = paragraph;
                    firstParagraphSet = true;
                }
                else
                {
                    var newText = Instantiate(contentTextInitInstance, contentParent);
                    newText.text = paragraph;
                    contentTextList.Add(newText);
                }
            }
        }

        public void ResetScrollbar()
        {
            // A value of 1 is the top of the vertical scroll range.
            boxScrollRect.verticalNormalizedPosition = 1;
        }
    }
}
