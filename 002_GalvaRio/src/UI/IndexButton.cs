/*
 * Makes a Unity UI Button report a stored index and text when clicked. Awake subscribes to the
 * Button's onClick and sets the index to -1 and the text to empty. SetIndex later stores new
 * values and copies the text into an optional label. Each click raises both events with whatever
 * values were last set.
 */
using UnityEngine;
using UnityEngine.UI;
using System;


namespace GalvaRio.UI
{
    /// <summary>
    /// Button component that hold index information and notify index (or string info) when clicked
    /// </summary>
    [RequireComponent(typeof(Button))]
    public class IndexButton : MonoBehaviour
    {
        /// <summary>
        /// Event delegate triggered on click
        /// 
        /// the int in C# Action is the availabe index that can pass into event system
        /// (important in scripting) in order to read which button is clicked
        /// </summary>
        public event Action<int> OnClickWithIndex;

        /// <summary>
        /// Raised after OnClickWithIndex on the same click, carrying the index and the info string
        /// together.
        /// </summary>
        public event Action<int, string> OnClickWithInfo;


        /// <summary>
        /// This label is optional; when it is unassigned, SetIndex only stores the info.
        /// </summary>
        [SerializeField]
        protected Text infoTextbox;

        protected Button button;
        protected int index;

        protected string info;


        /// <summary>
        /// Called when scene loaded, register events to Button component
        /// <para> virtual due to some setting in awake might need to be test/check/override </para>
        /// </summary>
        protected virtual void Awake()
        {
            // RequireComponent makes Unity add a Button alongside this component, so this lookup
            // finds one.
            button = this.GetComponent<Button>();
            button.onClick.AddListener(OnButtonClicked);

            // -1 marks a button that SetIndex has not yet given an index, and subscribers receive
            // -1 if it is clicked before then.
            index = -1;
            info = string.Empty;
        }

        /// <summary>
        /// Set index and info, and show the info in the textbox if assigned
        /// </summary>
        /// <param name="newIndex"></param>
        /// <param name="newInfo"></param>
        public void SetIndex(int newIndex, string newInfo = "")
        {
            index = newIndex;
            info = newInfo;

            if (infoTextbox != null)
            {
                infoTextbox.text = newInfo;
            }
        }

        /// <summary>
        /// Event response when Unity UI Button Component is clicked
        /// </summary>
        protected void OnButtonClicked()
        {
            // Each event is null-checked because invoking an event that has no subscribers throws;
            // the index-only event fires first.
            if (OnClickWithIndex != null)
            {
                OnClickWithIndex(index);
            }

            if (OnClickWithInfo != null)
            {
                OnClickWithInfo(index, info);
            }
        }
    }
}
