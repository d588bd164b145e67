/*
 * Holds a scene as saved on the device: its media, its interactions, its start and end commands,
 * and its download and watch state. It also holds the menu data model used for menu scenes.
 * Required resources are kept twice, as a set of ids and as a map from each id to the qualities it
 * needs. SetRequireResource and RemoveRequiredResource update both together. SetStartEndCommand
 * replaces an end command that jumps back to the same scene with a none command and sets loop.
 */
using Newtonsoft.Json;
using GalvaRio;
using System.Collections.Generic;
using UnityEngine;

namespace PanoramaVideoDemo.Model
{
    /// <summary>
    /// Saved through SavableData to a file named after both id and current.
    /// </summary>
    public class SceneDataModel : SavableData<SceneDataModel>
    {
        #region Properties
        [JsonProperty]
        public long version { get; set; }

        [JsonProperty]
        public bool current { get; set; }

        [JsonProperty]
        public bool userDownloaded { get; set; }

        [JsonProperty]
        public int watchCount { get; set; }

        [JsonProperty]
        public int id { get; set; }

        [JsonProperty]
        public string name { get; set; }

        [JsonProperty]
        public string desc { get; set; }

        /// <summary>
        /// Scene ids this scene can lead to.
        /// </summary>
        [JsonProperty]
        public HashSet<int> linkedScenes { get; set; }

        /// <summary>
        /// Kept in step with requiredResourcesDict; change both through the methods below, not
        /// directly.
        /// </summary>
        [JsonProperty]
        public HashSet<int> requiredResources { get; set; }

        [JsonProperty]
        public Dictionary<int, HashSet<MediaQualityType>> requiredResourcesDict { get; set; }

        [JsonProperty]
        public float fullSize { get; set; }

        [JsonProperty]
        public float notDownloadedSize { get; set; }

        [JsonProperty]
        public int mediaSourceId { get; set; }

        [JsonProperty]
        public int mediaAudioSourceId { get; set; }

        [JsonProperty]
        public MediaInteractionDataModel[] mediaInteractions { get; set; }

        [JsonProperty]
        public SceneCommandModel[] commandWithUI { get; set; }

        [JsonProperty]
        public SceneCommandModel startSceneCommand { get; set; }

        [JsonProperty]
        public SceneCommandModel endSceneCommand { get; set; }

        [JsonProperty]
        public Dictionary<string, string> customData { get; set; }

        [JsonProperty]
        public bool loop { get; set; }

        /// <summary>
        /// bool formats as "True" or "False", so scene 5 saves to "Scene_5_True.json" or
        /// "Scene_5_False.json" and the two copies can exist side by side.
        /// </summary>
        public override string filePath { get { return GalvaRioUtility.PathCombiner(Application.persistentDataPath, "SceneData", string.Format("Scene_{0}_{1}.json", id, current)); } }
        #endregion

        #region Constructors
        /// <summary>
        /// All three collections start empty so the resource methods can add without null checks.
        /// </summary>
        public SceneDataModel()
        {
            this.linkedScenes = new HashSet<int>();
            this.requiredResources = new HashSet<int>();
            this.requiredResourcesDict = new Dictionary<int, HashSet<MediaQualityType>>();
        }

        public SceneDataModel(int _id, bool _current) : this()
        {
            this.id = _id;
            this.current = _current;
        }

        public SceneDataModel(int _id, string _name, string _desc) : this()
        {
            this.id = _id;
            this.name = _name;
            this.desc = _desc;
        }
        #endregion

        #region Overrides
        public override string ToString()
        {
            return string.Format("id={0}, name={1}, version={2}, current={3}, userDownloaded={4}", id, name, version, current, userDownloaded);
        }
        #endregion

        #region Methods
        public void SetRequireResource(int resourceId, MediaQualityType newRequiredQuality = MediaQualityType.raw)
        {
            SetRequireResource(resourceId, new MediaQualityType[] { newRequiredQuality });
        }

        /// <summary>
        /// Adds to the qualities already recorded instead of replacing them: asking for raw and
        /// then res4k for the same id leaves both.
        /// </summary>
        public void SetRequireResource(int resourceId, IEnumerable<MediaQualityType> newRequiredQualities)
        {
            this.requiredResources.Add(resourceId);
            if (!this.requiredResourcesDict.ContainsKey(resourceId))
                this.requiredResourcesDict.Add(resourceId, new HashSet<MediaQualityType>());

            this.requiredResourcesDict[resourceId].UnionWith(newRequiredQualities);
        }

        /// <summary>
        /// Removes the id from both the set and the map; an unknown id is ignored.
        /// </summary>
        public void RemoveRequiredResource(int resourceId)
        {
            this.requiredResources.Remove(resourceId);
            if (this.requiredResourcesDict.ContainsKey(resourceId))
                this.requiredResourcesDict.Remove(resourceId);
        }

        /// <summary>
        /// A null argument keeps the current command, or puts a none command in its place if there
        /// is none, so both commands are non-null afterwards. For scene 7, an end command of
        /// forward to 7 becomes none with loop true. Forward to 3 sets loop false, and a target of
        /// 0 leaves loop unchanged.
        /// </summary>
        public void SetStartEndCommand(SceneCommandModel _endSceneCommand = null, SceneCommandModel _startSceneCommand = null)
        {
            if (_startSceneCommand != null)
                this.startSceneCommand = _startSceneCommand;
            else
            {
                if (this.startSceneCommand == null)
                    this.startSceneCommand = new SceneCommandModel(CommandType.none);
            }

            if (_endSceneCommand != null)
                this.endSceneCommand = _endSceneCommand;
            else
            {
                if (this.endSceneCommand == null)
                    this.endSceneCommand = new SceneCommandModel(CommandType.none);
            }

            if (this.endSceneCommand.type == CommandType.forward ||
                this.endSceneCommand.type == CommandType.back ||
                this.endSceneCommand.type == CommandType.previous ||
                this.endSceneCommand.type == CommandType.home)
            {
                if (id == this.endSceneCommand.parameters.targetSceneEntry.targetSceneId)
                {
                    this.endSceneCommand = new SceneCommandModel(CommandType.none);
                    this.loop = true;
                }
                else if (this.endSceneCommand.parameters.targetSceneEntry.targetSceneId != 0)
                    this.loop = false;
            }
        }

        /// <summary>
        /// Records the first positive size only; later calls and values of zero or below do
        /// nothing.
        /// </summary>
        public void SetFullSize(float newSize)
        {
            // Can't change size if it's 0 lower
            if (newSize <= 0)
                return;

            // If it's already set, don't change it
            if (this.fullSize > 0)
                return;

            this.fullSize = newSize;
        }
        
        public void AddWatchedCount()
        {
            this.watchCount++;
        }

        public void ClearWatchedCount()
        {
            this.watchCount = 0;
        }
        #endregion
    }

    /// <summary>
    /// Menu layout for a scene: either plain scene ids in menuArray or rich items in richMenuArray,
    /// with random order, entry limit, hiding of watched entries and an optional end command
    /// override.
    /// </summary>
    public class SceneMenuDataModel
    {
        #region Properties
        public MenuTemplate template { get; set; }
        public int[] menuArray { get; set; }
        public MenuElementItemDataModel[] richMenuArray { get; set; }
        public int menuMaxEntry { get; set; }
        public bool isMenuRandom { get; set; }
        public SceneCommandModel endSceneCommandOverride { get; set; }
        public bool menuHideWatched { get; set; }
        #endregion

        #region Constructors
        /// <summary>
        /// Gives an empty id array, no rich items, default template, no limit value and no
        /// override.
        /// </summary>
        public SceneMenuDataModel() : this(null, false, 0, false, null) { }
        
        public SceneMenuDataModel(int[] newMenuArray, bool isRandom, int maxCount, bool _hideWhenWatched = false, SceneCommandModel _endSceneCommandOverride = null)
        {
            template = MenuTemplate.@default;

            if (newMenuArray != null)
                this.menuArray = newMenuArray;
            else
                this.menuArray = new int[0];

            this.richMenuArray = new MenuElementItemDataModel[0];
            this.isMenuRandom = isRandom;
            this.menuMaxEntry = maxCount;
            this.menuHideWatched = _hideWhenWatched;

            // Without an override the property stays null.
            if (_endSceneCommandOverride != null)
                this.endSceneCommandOverride = _endSceneCommandOverride;
        }

        /// <summary>
        /// The rich items are stored as given, including null; the template text is parsed to
        /// MenuTemplate with the default template passed as the fallback value.
        /// </summary>
        public SceneMenuDataModel(MenuElementItemDataModel[] newMenuArray, string templateStr, bool isRandom, int maxCount, bool _hideWhenWatched, SceneCommandModel _endSceneCommandOverride = null)
        {
            this.richMenuArray = newMenuArray;
            this.menuArray = new int[0];
            
            this.template = AppUtility.ParseStringToEnum(templateStr, MenuTemplate.@default);
            this.isMenuRandom = isRandom;
            this.menuMaxEntry = maxCount;
            this.menuHideWatched = _hideWhenWatched;

            if (_endSceneCommandOverride != null)
                this.endSceneCommandOverride = _endSceneCommandOverride;
        }
        #endregion
    }
}
