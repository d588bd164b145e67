/*
 * TextMeshPro text panel on a rounded mesh box: a title and a content text whose strings and
 * colours are set directly, with the background tinted through a TextureSetter.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using GalvaRio;

namespace PanoramaVideoDemo.MediaInteractive.BasicElement
{
    public class TextBoxMeshPanel : ContentRoundMeshBoxBase
    {
        [Header("TextBoxMeshPanel")]
        [SerializeField]
        protected TextureSetter textBackground = null;

        [SerializeField] private TextMeshPro titleText;
        [SerializeField] private TextMeshPro contentText;

        /// <summary>
        /// Empties both texts after the base reset and shows the title again, so a reused panel
        /// starts with its title visible even if SetEnableTitle(false) was called.
        /// </summary>
        public override void ResetValue()
        {
            base.ResetValue();

            contentText.text = titleText.text = string.Empty;

            titleText.gameObject.SetActive(true);
        }

        public void SetEnableTitle(bool enableTitle)
        {
            titleText.gameObject.SetActive(enableTitle);
        }

        public void SetBackgroundColor(Color newColor)
        {
            textBackground.SwitchColor(newColor);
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
