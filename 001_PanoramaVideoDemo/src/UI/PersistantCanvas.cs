/*
 * Lazily creates one canvas kept across scene loads and parents every dialog to it. Simple dialogs
 * are built from code as a message Text, an OK button and a cancel button hidden unless asked for;
 * closing destroys the dialog and then calls the callback. User messages come from DataContainer's
 * appToUserMessage queue, shown one at a time, and are checked again whenever DataContainer raises
 * appToUserMessageChangedEvent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GalvaRio;

namespace PanoramaVideoDemo.UI
{
    /// <summary>
    /// Canvas kept over all scenes (created on first use) for dialogs and the app's messages to the user.
    /// </summary>
    public static class PersistantCanvas
    {
        private static Transform staticParent;
        private static DialogBase userMessageDialog;

        public static Transform GetStaticParent()
        {
            if (staticParent == null)
            {
                GameObject canvasObject = new GameObject("PersistantCanvas");
                canvasObject.AddComponent<Canvas>();
                UnityEngine.Object.DontDestroyOnLoad(canvasObject);
                staticParent = canvasObject.transform;

                // Unsubscribing first attaches the handler once even if the canvas is created
                // again after being destroyed; the event is only listened to after the first
                // GetStaticParent call.
                DataContainer.instance.appToUserMessageChangedEvent -= ShowUserMessage;
                DataContainer.instance.appToUserMessageChangedEvent += ShowUserMessage;
            }
            return staticParent;
        }

        public static void PushNewDialog(DialogBase dialog)
        {
            dialog.transform.SetParent(GetStaticParent(), false);
        }

        /// <summary>
        /// Message with "ButtonOK" (callback true) and, if showSecond, "ButtonCancel" (callback false).
        /// </summary>
        public static void ShowSimpleDialog(string msg, bool showSecond, Action<bool> callback, string okText = null, string cancelText = null)
        {
            CreateSimpleDialog(msg, showSecond, callback, okText, cancelText);
        }

        private static DialogBase CreateSimpleDialog(string msg, bool showSecond, Action<bool> callback, string okText, string cancelText)
        {
            Debug.Log("PersistantCanvas.ShowSimpleDialog() msg=" + msg);

            DialogBase dialog = CreateChild<DialogBase>(GetStaticParent(), "SimpleDialog");
            CreateChild<Text>(dialog.transform, "Message").text = msg;
            Button okButton = CreateButton(dialog.transform, "ButtonOK", okText ?? LocalizeReader.GetString("OK"));
            Button cancelButton = CreateButton(dialog.transform, "ButtonCancel", cancelText ?? LocalizeReader.GetString("Cancel"));
            // The cancel button always exists and is only left inactive, so its listener is wired
            // either way.
            cancelButton.gameObject.SetActive(showSecond);

            okButton.onClick.AddListener(() => CloseSimpleDialog(dialog, callback, true));
            cancelButton.onClick.AddListener(() => CloseSimpleDialog(dialog, callback, false));
            PushNewDialog(dialog);
            return dialog;
        }

        /// <summary>
        /// Shows the oldest of DataContainer.appToUserMessage; it leaves the queue when its dialog is closed.
        /// </summary>
        public static void ShowUserMessage()
        {
            Queue<string> messages = DataContainer.instance.appToUserMessage;
            // Only one user-message dialog is open at a time; a call while one is shown returns,
            // and closing that dialog shows the next.
            if (userMessageDialog != null || messages.Count == 0)
                return;

            userMessageDialog = CreateSimpleDialog(messages.Peek(), false, result =>
            {
                // Cleared before the recursive ShowUserMessage so its first guard does not stop
                // it.
                userMessageDialog = null;
                // The Count check keeps Dequeue from throwing if the queue was emptied while the
                // dialog was open.
                if (messages.Count > 0)
                    messages.Dequeue();
                ShowUserMessage();
            }, null, null);
        }

        private static void CloseSimpleDialog(DialogBase dialog, Action<bool> callback, bool result)
        {
            // Unity destroys the object at the end of the frame, so the callback still runs and
            // may open another dialog in the same frame.
            dialog.CloseDialog();
            if (callback != null)
                callback(result);
        }

        internal static T CreateChild<T>(Transform parent, string name) where T : Component
        {
            GameObject child = new GameObject(name);
            child.transform.SetParent(parent, false);
            return child.AddComponent<T>();
        }

        internal static Button CreateButton(Transform parent, string name, string label)
        {
            Button button = CreateChild<Image>(parent, name).gameObject.AddComponent<Button>();
            // A null label gives a button with no Text child, as the scene command buttons use.
            if (label != null)
                CreateChild<Text>(button.transform, "Text").text = label;
            return button;
        }
    }
}
