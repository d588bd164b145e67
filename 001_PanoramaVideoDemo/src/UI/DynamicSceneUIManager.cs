/*
 * Awake routes the play, pause and playPause commands to the current video player through
 * CommandExecuter overrides. SetUIElements supplies a dictionary whose SceneCommandModel values
 * become buttons and whose "LoadingCircle" key turns on the loading circle; InitializeElements
 * rebuilds both from it, so it must follow SetUIElements. SwitchUIOpen shows or hides the buttons,
 * and Update keeps the circle visible only while the current player is neither ready nor in error.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using PanoramaVideoDemo.Model;
using PanoramaVideoDemo.Playback;
using PanoramaVideoDemo.SceneVideo;

namespace PanoramaVideoDemo.UI
{
    /// <summary>
    /// The control buttons of a media scene ("Button_" + command type, in CommandType order), shown while the
    /// scene is open, and the loading circle of a streamed video, shown while its player loads.
    /// </summary>
    public class DynamicSceneUIManager : MonoBehaviour
    {
        private const string KEY_LOADING_CIRCLE = "LoadingCircle";
        private const float BUTTON_SPACING = 120f;

        private Dictionary<string, object> uiElements = new Dictionary<string, object>();
        private GameObject elementRoot;
        private GameObject loadingCircle;
        private bool isOpen = false;

        public static KeyValuePair<string, object> GetDebugButtonModel()
        {
            // The key only names the element in the uiElements dictionary; InitializeElements
            // reads just the SceneCommandModel value when it builds buttons.
            return new KeyValuePair<string, object>("DebugButton", new SceneCommandModel(CommandType.debugRefresh));
        }

        public static KeyValuePair<string, object> GetReturnToLibraryButtonModel()
        {
            return new KeyValuePair<string, object>("ReturnToLibraryButton", new SceneCommandModel(CommandType.backToHubSelector));
        }

        private void Awake()
        {
            // Playback commands have no case in CommandExecuter; they act on the current video player.
            SetCommandOverride(CommandType.play, PlayCommand);
            SetCommandOverride(CommandType.pause, PauseCommand);
            SetCommandOverride(CommandType.playPause, PlayPauseCommand);
        }

        public void SetUIElements(Dictionary<string, object> elements)
        {
            uiElements = elements;
        }

        public void InitializeElements()
        {
            // Destroying the previous root and circle lets InitializeElements run again after a
            // new SetUIElements without stacking copies.
            if (elementRoot != null)
                Destroy(elementRoot);
            if (loadingCircle != null)
                Destroy(loadingCircle);

            elementRoot = new GameObject("SceneUIElements");
            elementRoot.transform.SetParent(transform, false);
            // A rebuild keeps the last open state instead of always starting hidden.
            elementRoot.SetActive(isOpen);

            // OfType skips dictionary values that are not commands; OrderBy on the enum value puts
            // the buttons in CommandType declaration order, so back comes before play.
            List<SceneCommandModel> commands = uiElements.Values.OfType<SceneCommandModel>().OrderBy(c => c.type).ToList();
            for (int i = 0; i < commands.Count; i++)
            {
                SceneCommandModel command = commands[i];
                Button button = PersistantCanvas.CreateButton(elementRoot.transform, "Button_" + command.type, null);
                button.GetComponent<Image>().sprite = DefaultMediaAssetContainer.GetSprite(command.type);
                // Centers the row on the root: with 3 buttons i runs 0..2 and x is -120, 0, 120;
                // with 2 buttons x is -60 and 60.
                button.transform.localPosition = new Vector3((i - (commands.Count - 1) / 2f) * BUTTON_SPACING, 0f, 0f);
                button.onClick.AddListener(() => CommandExecuter.ExecuteCommand(command.type, command.parameters));
            }

            loadingCircle = uiElements.ContainsKey(KEY_LOADING_CIRCLE) ? PersistantCanvas.CreateChild<Image>(transform, KEY_LOADING_CIRCLE).gameObject : null;
        }

        public void SwitchUIOpen(bool open)
        {
            isOpen = open;
            if (elementRoot != null)
                elementRoot.SetActive(open);
            if (open)
                PersistantCanvas.ShowUserMessage();
        }

        private void Update()
        {
            if (loadingCircle == null)
                return;

            PlaybackControllerBase player = VideoSceneScriptBase.GetCurrentPlayer();
            loadingCircle.SetActive(player != null && !player.isPlayReady && !player.hasError);
        }

        private static void SetCommandOverride(CommandType type, System.Action<SceneCommandParameterModel> action)
        {
            // Delegates of the same static method compare equal, so the removal can match one
            // added by an earlier Awake of another instance.
            CommandExecuter.RemoveCommandOverride(type, action);
            CommandExecuter.AddCommandOverride(type, action);
        }

        private static void PlayCommand(SceneCommandParameterModel param) { RunPlayback(CommandType.play); }
        private static void PauseCommand(SceneCommandParameterModel param) { RunPlayback(CommandType.pause); }
        private static void PlayPauseCommand(SceneCommandParameterModel param) { RunPlayback(CommandType.playPause); }

        private static void RunPlayback(CommandType type)
        {
            PlaybackControllerBase player = VideoSceneScriptBase.GetCurrentPlayer();
            if (player == null)
                return;

            // playPause plays only when the player is not playing; pause, and playPause on a
            // playing player, both pause it.
            if (type == CommandType.play || (type == CommandType.playPause && !player.isPlaying))
                player.Play();
            else
                player.Pause();
        }
    }
}
