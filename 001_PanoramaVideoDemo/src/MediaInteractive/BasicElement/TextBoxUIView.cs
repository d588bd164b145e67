/*
 * Plain uGUI text box with a title and a single content Text. ResetValue empties both and makes
 * the title visible again, while the other methods set text, colours and title visibility
 * directly.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PanoramaVideoDemo.MediaInteractive.BasicElement
{
    public class TextBoxUIView : BaseBoxUIView
    {
        [Header("TextBoxUIView")]
        [SerializeField]
        protected Image textBackground = null;

        [SerializeField] private Text titleText = null;
        [SerializeField] private Text contentText = null;

        public override void ResetValue()
        {
            base.ResetValue();

            contentText.text = titleText.text = string.Empty;
            titleText.gameObject.SetActive(true);
        }

        /// <summary>
        /// Hides or shows the whole title GameObject; ResetValue undoes a hide.
        /// </summary>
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
            contentText.color = newColor;
        }

        public void SetText(string newTitleStr, string newContentStr)
        {
            titleText.text = newTitleStr;
            contentText.text = newContentStr;
        }
    }
}
