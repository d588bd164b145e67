using System;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using PanoramaVideoDemo.Model;

namespace PanoramaVideoDemo.UI
{
    /// <summary>
    /// Shows a chain of texts, each for its time in ms, then the text of its nextId (the first one if none has it).
    /// Macros like [percent] are replaced through the given function on every frame.
    /// </summary>
    public class RollingTextScript : MonoBehaviour
    {
        [SerializeField]
        private Text targetText;

        private RollingTextGroupModel[] textList;
        private Func<string, string> macroReplacer;
        private RollingTextGroupModel currentText;
        private float remainingMs;

        public void SetTextList(RollingTextGroupModel[] newTextList, Func<string, string> macro)
        {
            textList = newTextList;
            macroReplacer = macro;
            ShowText(textList != null && textList.Length > 0 ? textList[0] : null);
        }

        private void ShowText(RollingTextGroupModel text)
        {
            currentText = text;
            remainingMs = text != null ? text.milliSeconds : 0;
        }

        private void Update()
        {
            if (currentText == null)
                return;

            remainingMs -= Time.deltaTime * 1000f;
            if (remainingMs <= 0)
                ShowText(Array.Find(textList, t => t.id == currentText.nextId) ?? textList[0]);

            string content = currentText.textContent ?? string.Empty;
            targetText.text = macroReplacer == null ? content : Regex.Replace(content, @"\[\w+\]", m => macroReplacer(m.Value));
        }
    }
}
