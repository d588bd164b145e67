/*
 * Shows a dialog asking whether to download a file, or to stream it when streaming is enabled,
 * along with the download size. CreateDialog is called on a template, makes a new dialog through
 * DialogBase, and sets the text, size and buttons on that new dialog, not on the template. Until
 * SetFileSize gets a size of at least one whole megabyte, a coroutine animates a "calculating"
 * label. Pressing either button passes true (download) or false (stream) to the caller's callback
 * and then closes the dialog.
 */
using System.Collections;
using System.Text;
using System;
using GalvaRio;
using PanoramaVideoDemo.UI;
using UnityEngine;
using UnityEngine.UI;

namespace PanoramaVideoDemo.ScenePrepare
{
    public class DownloadDialogScript : DialogBase
    {
        [Header("DownloadDialogScript")]
        [SerializeField]
        private Text mainQuestionText;

        [SerializeField]
        private Text fileSizeShowText;

        [SerializeField]
        private Button buttonDownload;

        [SerializeField]
        private Button buttonStream;

        [SerializeField]
        private Text buttonDownloadText;

        [SerializeField]
        private Text buttonStreamText;

        private bool enableStream;

        private Action<bool> onClickAction;

        private WaitForSeconds calculatingIndicator_WFS;
        private Coroutine calculatingCoroutine;
            

        /// <summary>
        /// All settings are applied to the returned dialog. When streaming is off, the stream
        /// button is hidden and the download button reads "OK", so the only answer left is true.
        /// </summary>
        public DownloadDialogScript CreateDialog(bool _enableStream, float downloadFileSize, Action<bool> clickAction, Transform parent)
        {
            DownloadDialogScript dialog = (DownloadDialogScript)this.CreateDialog(parent);
            dialog.enableStream = _enableStream;
            dialog.onClickAction = clickAction;

            dialog.SetQuestionText();
            dialog.SetFileSize(downloadFileSize);

            if (!_enableStream)
            {
                dialog.buttonStream.gameObject.SetActive(false);
            }

            dialog.buttonDownloadText.text = _enableStream ? LocalizeReader.GetString("Menu_Download") : LocalizeReader.GetString("OK");
            dialog.buttonStreamText.text = _enableStream ? LocalizeReader.GetString("Menu_Streaming") : null;

            return dialog;
        }

        // Use this for initialization
        protected override void Awake()
        {
            base.Awake();

            // The listeners are added once per dialog instance; download answers true and stream
            // answers false.
            buttonDownload.onClick.AddListener(() => OnAnswerClicked(true));
            buttonStream.onClick.AddListener(() => OnAnswerClicked(false));

            // Cached so that every step of the indicator coroutine reuses the same 0.5 second
            // wait.
            calculatingIndicator_WFS = new WaitForSeconds(0.5f);
        }

        protected override void Start()
        {
            base.Start();
            Debug.Log("DownloadDialogScript created, text=" + mainQuestionText.text);
        }

        private void SetQuestionText()
        {
            string mainQuestionStr = enableStream ? LocalizeReader.GetString("PrepareScene_DownloadFile_Notify_WithStreaming") : LocalizeReader.GetString("PrepareScene_DownloadFile_Notify");
            mainQuestionText.text = mainQuestionStr;
        }

        /// <summary>
        /// Public so it can be called again once the size is known. A size that rounds to 0 MB or
        /// less starts the indicator only if it is not already running, so repeated unknown sizes
        /// never stack coroutines. A positive size stops the indicator and replaces its text.
        /// </summary>
        public void SetFileSize(float downloadFileSize)
        {
            int MBinteger = AppUtility.GetMBIntFromFloat(downloadFileSize);
            string fileSizeStr = string.Empty;
            if (MBinteger > 0)
            {
                // file size calculated.
                if (calculatingCoroutine != null)
                {
                    StopCoroutine(calculatingCoroutine);
                    calculatingCoroutine = null;
                }

                fileSizeStr = LocalizeReader.GetString("PrepareScene_DownloadFile_Size", new string[] { MBinteger.ToString() });
                fileSizeShowText.text = fileSizeStr;
            }
            else if (calculatingCoroutine == null)
            {
                // file size not known.
                calculatingCoroutine = StartCoroutine(CalculatingIndicator_Coroutine());
            }
        }

        /// <summary>
        /// Never ends by itself: it cycles one, two and three dots every 0.5 seconds until
        /// SetFileSize stops it.
        /// </summary>
        private IEnumerator CalculatingIndicator_Coroutine()
        {
            var downloadFileSizeStr = LocalizeReader.GetString("PrepareScene_DownloadFile_Size_Calculating");
            int count = 1;
            while (true)
            {
                fileSizeShowText.text = downloadFileSizeStr + new string('.', count);
                yield return calculatingIndicator_WFS;
                if (count >= 3)
                {
                    count = 1;
                }
                else
                {
                    count++;
                }
            }
        }

        /// <summary>
        /// The callback, if one was given, runs before the dialog closes.
        /// </summary>
        void OnAnswerClicked(bool agree)
        {
            Debug.Log("DownloadDialogScript answer clicked, agree=" + agree);
            if (onClickAction != null)
            {
                onClickAction.Invoke(agree);
            }

            CloseDialog();
        }
    }
}
