/*
 * Drives the startup screen's visuals through inspector-assigned arrays: loading animations,
 * rolling-text areas, progress bars and labels, and error areas. SetProgressPercent and
 * SetTotalSize store the latest progress and size. ReplaceText reads those values when rolling
 * texts expand their bracketed macros, so the texts show current figures. The error display
 * latches: the first non-empty error is shown and later calls are ignored.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using PanoramaVideoDemo.UI;
using GalvaRio.ExComponent;
using PanoramaVideoDemo.Model;

namespace PanoramaVideoDemo.ScenePrepare
{
    public class PrepareStatusController : MonoBehaviour
    {
        [Header("loading Anim")]
        [SerializeField]
        private GameObject[] loadingAnimGOGroup;
        [Header("rolling")]
        [SerializeField]
        private GameObject[] rollingTextArea;
        // rolling text
        [SerializeField]
        private RollingTextScript[] rollingTexts;
        // progress
        [Header("progress")]
        [SerializeField]
        private GameObject[] progressObj;
        [SerializeField]
        private RectTransform[] progressIndicator;
        [SerializeField]
        private Text[] progressText;
        // error
        [Header("error")]
        [SerializeField]
        private GameObject[] errorAreaObject;
        [SerializeField]
        private Text[] errorText;

        /// <summary>
        /// Progress as a fraction from 0 to 1, derived from the integer percent.
        /// </summary>
        private float percentFloat;
        /// <summary>
        /// Total size in the units SetTotalSize receives; 0 until it is set.
        /// </summary>
        private float totalSize;
        /*-----------------------------------------------*/
        private bool errorShowed;

        void Awake()
        {
            errorShowed = false;
        }

        /// <summary>
        /// Sets the enable loading anim.
        /// </summary>
        /// <param name="shouldEnable">If set to <c>true</c> should enable.</param>
        public void SetEnableLoadingAnim(bool shouldEnable)
        {
            if (loadingAnimGOGroup.Length > 0)
            {
                foreach (var loadingAnim in loadingAnimGOGroup)
                {
                    loadingAnim.SetActive(shouldEnable);
                }
            }
        }

        public void SetRollingText(RollingTextGroupModel[] textGroup)
        {
            // Null or empty text, or no rolling-text components, hides every rolling area instead.
            if (textGroup == null || textGroup.Length <= 0 || rollingTexts.Length <= 0)
            {
                foreach (var go in rollingTextArea)
                {
                    if (go != null)
                    {
                        go.SetActive(false);
                    }
                }
                return;
            }

            foreach (var go in rollingTextArea)
            {
                if (go != null)
                {
                    go.SetActive(true);
                }
            }
            foreach (var textObj in rollingTexts)
            {
                if (textObj != null)
                {
                    // ReplaceText goes along as the macro resolver, so each text expands macros
                    // from this controller's current state.
                    textObj.SetTextList(textGroup, ReplaceText);
                }
            }
        }

        private string ReplaceText(string macro)
        {
            // Strips brackets from both ends, so "[percent]" becomes "percent". Unknown macros
            // come back without their brackets.
            macro = macro.Trim('[', ']');
            switch(macro)
            {
                case "percent":
                    // Example: progress 45 gives percentFloat 0.45, which renders as "45".
                    return ((int)(percentFloat * 100)).ToString();
                case "targetmb":
                    if (totalSize > 0)
                    {
                        // Before the size is known, a "... MB" placeholder is shown.
                        return (AppUtility.GetMBIntFromFloat(totalSize)).ToString() + " MB";
                    }
                    else
                    {
                        return "... MB";
                    }
                case "mb":
                    // Example: totalSize 200 and progress 45 give (int)(200 × 0.45) = 90, so "90
                    // MB".
                    return ((int)(totalSize * percentFloat)).ToString() + " MB";
                default:
                    return macro;
            }
        }

        public void SetEnableProgressObject(bool shouldEnable)
        {
            if (progressObj.Length > 0)
            {
                foreach (var go in progressObj)
                {
                    if (go != null)
                    {
                        // Bars and labels are toggled together; indicator widths are left as they
                        // are.
                        go.SetActive(shouldEnable);
                    }
                }
            }
            if (progressText.Length > 0)
            {
                foreach (var text in progressText)
                {
                    if (text != null)
                    {
                        text.enabled = shouldEnable;
                    }
                }
            }
        }

        public void SetTotalSize(float _totalSize)
        {
            totalSize = _totalSize;
        }

        public void SetProgressPercent(int progress)
        {
            // Example: progress 45 gives 0.45.
            percentFloat = (1.0f * progress) / 100;
            
            if (progressIndicator.Length > 0)
            {
                foreach (var progrInd in progressIndicator)
                {
                    // Moving the right anchor to the fraction stretches each indicator across that
                    // share of its parent's width.
                    progrInd.anchorMax = new Vector2(percentFloat, 1f);
                }
            }
            if (progressText.Length > 0)
            {
                foreach (var text in progressText)
                {
                    if (text != null)
                    {
                        text.text = progress + "%";
                    }
                }
            }
        }

        public void SetShowError(string errorStr)
        {
            if (errorShowed)
            {
                return;
            }

            bool _isError= !string.IsNullOrEmpty(errorStr);

            // turn on/off error display element
            if (errorAreaObject.Length > 0)
            {
                foreach (var go in errorAreaObject)
                {
                    // A null or empty string turns the error areas off; that is only possible
                    // before the first error latches.
                    go.SetActive(_isError);
                }
            }

            // display error
            if (_isError)
            {
                // turn off all extend element
                if (errorAreaObject.Length > 0)
                {
                    // Rolling text areas are hidden only when at least one error area object is
                    // configured.
                    foreach (var go in rollingTextArea)
                    {
                        go.SetActive(false);
                    }
                }
                // display error text
                if (errorText.Length > 0)
                {
                    foreach (var text in errorText)
                    {
                        text.text = errorStr;
                    }
                }
                
                errorShowed = true;
            }
        }
    }
}
