// Stand-in for the Unity player's part in loading this app: the scene table (what each scene file of the
// project held), the Resources assets built in code with the project's own ScriptableObject classes, a field
// filler that plays Unity's deserializer, and the debug commands. Public so tests can start the app in-process.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using UnityEngine.Video;
using GalvaRio.CustomInput;
using PanoramaVideoDemo;
using PanoramaVideoDemo.Imprint;
using PanoramaVideoDemo.ScenePrepare;
using PanoramaVideoDemo.SceneSplash;
using PanoramaVideoDemo.SceneTest;
using PanoramaVideoDemo.SceneImage;
using PanoramaVideoDemo.SceneVideo;
using PanoramaVideoDemo.SceneUnity;
using PanoramaVideoDemo.SceneLibrary;
using PanoramaVideoDemo.UserRig.VRCamera;
using PanoramaVideoDemo.VRSystem;
using PanoramaVideoDemo.MediaInteractive;
using PanoramaVideoDemo.MediaInteractive.BasicElement;
using PanoramaVideoDemo.Menu;
using PanoramaVideoDemo.UserSetting;
using Object = UnityEngine.Object;

namespace Player
{
    public static class AppHost
    {
        /// <summary>The debug scene of ApiV5TestScript (no scene name for it in the code).</summary>
        public const string SCENE_NAME_API_TEST = "ApiV5TestScene";
        const int MAX_DEPTH = 4;

        public static readonly string resourcesPath = FindResources();
        static string settingFile, sceneDataFile;
        static readonly Dictionary<string, Object> prefabs = new Dictionary<string, Object>();
        static readonly Dictionary<Type, ScriptableObject> assets = new Dictionary<Type, ScriptableObject>();
        static readonly Assembly[] projectAssemblies = { typeof(AppManager).Assembly, typeof(RayInputDevice).Assembly, typeof(GameObject).Assembly, typeof(GvrSettings).Assembly };

        /// <summary>Scene name → its root objects, each given as its component types (types being written elsewhere by name).</summary>
        public static readonly Dictionary<string, Type[][]> scenes = new Dictionary<string, Type[][]>
        {
            [AppConstant.SCENE_NAME_SPLASH] = Roots(new[] { typeof(AppManager) }, new[] { typeof(UserRigManager) },
                new[] { typeof(SplashScript) }, new[] { typeof(SplashImageFitter) }, new[] { typeof(VersionView) }),
            [AppConstant.SCENE_NAME_PROJECT_LIBRARY] = Roots(new[] { typeof(UserRigManager) }, new[] { typeof(ProjectLibrarySceneScript) },
                new[] { typeof(VersionView) }, new[] { typeof(DefaultSphereTextureSetter) }),
            [AppConstant.SCENE_NAME_PREPARE] = Roots(new[] { typeof(UserRigManager) }, new[] { typeof(PrepareSceneScript) }),
            [AppConstant.SCENE_NAME_IMAGE] = Roots(new[] { typeof(UserRigManager) }, new[] { typeof(Image2DSceneScript) }),
            [AppConstant.SCENE_NAME_IMAGE_3D] = Roots(new[] { typeof(UserRigManager) }, new[] { typeof(Image3DSceneScript) }),
            [AppConstant.SCENE_NAME_VIDEO] = Roots(new[] { typeof(UserRigManager) }, new[] { typeof(MonoVideoSceneScript) }),
            [AppConstant.SCENE_NAME_VIDEO_3D] = Roots(new[] { typeof(UserRigManager) }, new[] { typeof(StereoVideoSceneScript) }),
            [AppConstant.SCENE_NAME_NATIVE] = Roots(new[] { typeof(UserRigManager) }, new[] { typeof(UnitySceneScriptBase) }),
            [SCENE_NAME_API_TEST] = Roots(new[] { typeof(ApiV5TestScript) }),
        };

        /// <summary>"Class.field" → the components of the object the scene gave that field; an empty list keeps it null.</summary>
        static readonly Dictionary<string, Type[]> fieldParts = new Dictionary<string, Type[]>
        {
            ["ProjectLibrarySceneScript.settingElementGO"] = new[] { typeof(SimpleSettingElement) },
            ["UserRigManager.defaultEventSystemPrefab"] = new[] { typeof(UnityEngine.EventSystems.EventSystem), typeof(UnityEngine.EventSystems.StandaloneInputModule) },
            // the camera behaviour instantiates its eyeCursorPrefab and hands it to the device
            ["RayInputDevice.cursor"] = Type.EmptyTypes,
            // without clips an Animator would only hold the gaze click back (its confirm comes from an animation event)
            ["EyeGazeRayCursor.gazeClickCDAnimator"] = Type.EmptyTypes,
            // the settings panel's quality dropdown (a ModifiedDropdownUI: it tells when its list closes) and its wrapper sit on the quality ray target
            ["UserSettingPanel.streamQualityRayReaction"] = new[] { typeof(GalvaRio.UI.ModifiedDropdownUI), typeof(GalvaRio.CustomInput.Wrapper.DropdownWrapper) },
            ["UserSettingPanel.streamQualityDropdown"] = Type.EmptyTypes,
            ["UserSettingPanel.streamQualityDropdownWrapper"] = Type.EmptyTypes,
            ["DropdownWrapper.dropdown"] = Type.EmptyTypes,
            // a toggle is in a group only where the scene put one (a lone toggle in a group can't be switched off)
            ["Toggle.m_Group"] = Type.EmptyTypes,
            // a quiz answer's text sits in its button
            ["QuizBoxUIView.answerButtonTemplate"] = new[] { typeof(Text) },
        };

        /// <summary>Inspector settings of the scenes' components that the code relies on.</summary>
        static readonly Dictionary<Type, Action<Component>> settings = new Dictionary<Type, Action<Component>>
        {
            // the playback controller gives its VideoPlayer a url
            [typeof(PanoramaVideoDemo.Playback.UnityPlayerController)] = c => c.GetComponent<VideoPlayer>().source = VideoSource.Url,
            // the rig's gaze confirms by delay and sees every layer
            [typeof(RayInputDevice)] = c => { Set(c, "enableGazeDelayClick", true); Set(c, "includedLayers", (LayerMask)(-1)); },
        };

        /// <summary>How a prefab's parts sit in it where the code relies on that; run once its fields are filled.</summary>
        static readonly Dictionary<Type, Action<Component>> layouts = new Dictionary<Type, Action<Component>>
        {
            // each option inside its group (the panel's data hides groups), the blocker's ray target inside the overlay
            [typeof(UserSettingPanel)] = c =>
            {
                Place(c, "controllerGroup controllerToggle", "googleAnalyticGroup googleAnalyticToggle", "streamingGoup streamingToggle",
                    "streamQualityGroup streamQualityRayReaction", "downloadAllGroup downloadAllToggle", "resetSettingGroup resetSettingButton", "imprintGroup imprintButton",
                    "privacyPolicyGroup privacyPolicyButton", "cookieNoticeGroup cookieNoticeButton", "blockOverlayGO blockPanelReaction");
                var quality = (Component)Get(c, "streamQualityRayReaction");
                Set(c, "streamQualityDropdown", quality.GetComponent<Dropdown>());
                Set(c, "streamQualityDropdownWrapper", quality.GetComponent<GalvaRio.CustomInput.Wrapper.DropdownWrapper>());
            },
            // the first paragraph's text heads the scrolled content
            [typeof(TextBoxScrollUIView)] = c => ((Component)Get(c, "contentTextInitInstance")).transform.SetParent((Transform)Get(c, "contentParent"), false),
            // the audio point's source waits for its hotspot to open
            [typeof(AudioPointController)] = c => ((AudioSource)Get(c, "spotAudioSource")).playOnAwake = false,
            // the image streamer shows its picture in the view's image
            [typeof(ImageBoxUIView)] = c => Set(Get(c, "imageStreamer"), "targetImage", Get(c, "image")),
            // each button in its object and each part in the state group its [Header] names
            [typeof(MenuMediaItem)] = c => Place(c, "downloadButtonGO downloadButton", "streamingButtonGO streamingButton", "downloadReadyGroup downloadButtonGO",
                "downloadReadyGroup downloadButtonRayInputReaction", "downloadButton downloadButtonText", "downloadReadyGroup streamingButtonGO",
                "downloadReadyGroup totalDataSizeText", "downloadingGroup progressBarPercent", "downloadingGroup percentText", "downloadingGroup cancalLoadButton",
                "downloadingGroup downloadedDataSizeText", "playReadyGroup playButton", "playReadyGroup playButtonRayInputReaction", "deleteGroup deleteButton"),
        };

        /// <summary>"Class.field" → a value the scene gave that field.</summary>
        static readonly Dictionary<string, Func<object>> fieldValues = new Dictionary<string, Func<object>>
        {
            ["CheckVideoCompatScript.testClips"] = () => new[] { "4K", "3K", "FHD", "HD" }.Select(n => new UnityEngine.Video.VideoClip { name = "TestClip" + n }).ToArray(),
            // the media mesh's materials in the order its code indexes them
            ["MediaMeshController.mediaMaterials"] = () => new[] { "Mono", "Mono180", "Stereo", "Stereo180" }.Select(n => new Material(Shader.Find("Media" + n)) { name = "Media" + n }).ToArray(),
        };

        /// <summary>"Class.field" of an array the scene filled with one element, made as a single field of its element type would be.</summary>
        static readonly HashSet<string> oneElement = new HashSet<string>
        {
            // the Prepare scene's progress text and rolling loading text
            "PrepareStatusController.progressObj", "PrepareStatusController.progressText",
            "PrepareStatusController.rollingTextArea", "PrepareStatusController.rollingTexts",
        };

        /// <summary>FeatureAssetCollection: key → the component its prefab carries.</summary>
        public static readonly Dictionary<string, Type> featurePrefabs = new Dictionary<string, Type>
        {
            [AppConstant.FEATURE_KEY_DYNAMICUI] = typeof(PanoramaVideoDemo.UI.DynamicSceneUIManager),
            [AppConstant.FEATURE_KEY_MEDIAINTERACTIVE] = typeof(MIManager),
            [AppConstant.FEATURE_KEY_TBEAUDIO] = typeof(PanoramaVideoDemo.Playback.FBSpatialAudioFollowController),
            [AppConstant.FEATURE_KEY_MENU] = typeof(SceneMenuManager),
            [AppConstant.OBJECT_KEY_MENU_ITEM] = typeof(MenuMediaItem),
            [MI_PREFIX + "markerImage"] = typeof(PanoramaVideoDemo.MediaInteractive.SimpleMarker.MarkerImage),
            [MI_PREFIX + "imageBox"] = typeof(ImageBoxUIView),
            [MI_PREFIX + "textBox"] = typeof(TextBoxUIView),
            [MI_PREFIX + "videoBox"] = typeof(VideoBoxUIView),
            [MI_PREFIX + "externalLink"] = typeof(WeblinkBoxUIView),
            [MI_PREFIX + "quiz"] = typeof(QuizBoxUIView),
            [MI_PREFIX + "settings"] = typeof(UserSettingPanel),
            [MI_PREFIX + "audioPoint"] = typeof(AudioPointController),
        };
        const string MI_PREFIX = AppConstant.OBJECT_KEY_MEDIAINTERACTIVE_PREFIX;

        /// <summary>An abstract field type → the project class a prefab of the scene would hold; others take the first concrete subclass.</summary>
        static readonly Dictionary<Type, Type> concrete = new Dictionary<Type, Type>
        {
            [typeof(GalvaRio.ExComponent.SimpleSwitchAnimationBase)] = typeof(SimpleCanvasGroupAnimation),
            [typeof(CustomMainCameraBehaviour)] = typeof(UnityCameraBehaviour),
            [typeof(Collider)] = typeof(BoxCollider),
            [typeof(Renderer)] = typeof(MeshRenderer),
            [typeof(Graphic)] = typeof(Image),
        };

        /// <summary>Components the code fetches with GetComponent on its own object without a [RequireComponent].</summary>
        static readonly Dictionary<Type, Type[]> companions = new Dictionary<Type, Type[]>
        {
            [typeof(PanoramaVideoDemo.Playback.UnityPlayerController)] = new[] { typeof(AudioSource) },
            [typeof(MenuMediaItem)] = new[] { typeof(GalvaRio.ExComponent.ObjectInfo) },
            [typeof(UserSettingPanel)] = new[] { typeof(RectTransform) },
            [typeof(TextureSetter)] = new[] { typeof(MeshRenderer) },
            [typeof(RoundCornerQuad)] = new[] { typeof(MeshFilter), typeof(BoxCollider) },
            [typeof(GalvaRio.Network.StreamerMeshImage)] = new[] { typeof(MeshRenderer) },
            [typeof(TMPVertexCurveZ)] = new[] { typeof(TMPro.TextMeshPro) },
        };

        /// <summary>
        /// Registers the scenes and the Resources with the engine stand-in. settingPath: the app setting
        /// (default Resources/AppSetting.json); sceneDataPath: JSON of the TestSceneDataAsset fields for a media scene run alone.
        /// </summary>
        public static void Register(string settingPath = null, string sceneDataPath = null)
        {
            settingFile = settingPath ?? Path.Combine(resourcesPath, "AppSetting.json");
            sceneDataFile = sceneDataPath;
            prefabs.Clear();
            assets.Clear();
            var app = typeof(AppManager).Assembly;
            Host.version = app.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion.Split('+')[0] ?? app.GetName().Version.ToString(3);
            foreach (var scene in scenes)
                Host.RegisterScene(scene.Key, () => BuildScene(scene.Value));
            foreach (var file in Directory.GetFiles(resourcesPath, "*", SearchOption.AllDirectories))
            {
                var path = Path.ChangeExtension(Path.GetRelativePath(resourcesPath, file), null).Replace('\\', '/');
                Host.RegisterResource(path, () => LoadText(file));
            }
            Host.RegisterResource("FeatureAssetCollection", () => Asset(typeof(AppFeatureAsset)));
            Host.RegisterResource("DefaultMediaAsset", () => Asset(typeof(DefaultMediaAssetContainer)));
        }

        static void BuildScene(Type[][] roots)
        {
            foreach (var components in roots)
                Build(components[0].Name, components);
        }

        /// <summary>Creates a live root object with these components, their fields filled before Awake.</summary>
        public static GameObject Build(string name, params Type[] components)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            foreach (var type in components)
                AddFilled(go, type, 0);
            go.SetActive(true);
            return go;
        }

        static Component AddFilled(GameObject go, Type type, int depth)
        {
            type = Concrete(type);
            var reqs = type.GetCustomAttributes<RequireComponent>(true).SelectMany(r => new[] { r.m_Type0, r.m_Type1, r.m_Type2 });
            foreach (var extra in reqs.Where(t => t != null && t.IsAbstract).Concat(companions.TryGetValue(type, out var c) ? c : Type.EmptyTypes))
                if (go.GetComponent(extra) == null) go.AddComponent(Concrete(extra));
            var component = go.GetComponent(type) ?? go.AddComponent(type);
            if (settings.TryGetValue(type, out var setup)) setup(component);
            foreach (var each in go.GetComponents<Component>())
                Fill(each, depth);
            if (layouts.TryGetValue(type, out var layout)) layout(component);
            return component;
        }

        /// <summary>
        /// Unity's deserializer, roughly: each null [SerializeField] or public field gets what a scene would have held.
        /// Prefab rule: a field whose name contains "Prefab", and every field of an asset, gets a prefab object
        /// (Host.MarkAsPrefab: inert until Instantiate); any other Component/GameObject field gets a live child.
        /// A component of the field's type on an ancestor is reused (owner back-references); depth is capped at MAX_DEPTH.
        /// fieldParts and fieldValues adjust single fields.
        /// </summary>
        static void Fill(object target, int depth)
        {
            if (target == null || depth > MAX_DEPTH) return;
            var owner = (target as Component)?.gameObject;
            for (var t = target.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Component) && t != typeof(ScriptableObject); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) || f.GetValue(target) != null) continue;
                    fieldParts.TryGetValue(t.Name + "." + f.Name, out var parts);
                    if (parts != null && parts.Length == 0) continue;
                    var value = fieldValues.TryGetValue(t.Name + "." + f.Name, out var given) ? given() : Make(f.FieldType, f.Name, owner, depth, owner == null || f.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0, t, parts);
                    if (value != null) f.SetValue(target, value);
                }
        }

        static object Make(Type type, string name, GameObject owner, int depth, bool prefab, Type declaring, Type[] parts = null)
        {
            if (type.IsArray && oneElement.Contains(declaring.Name + "." + name))
            {
                var array = Array.CreateInstance(type.GetElementType(), 1);
                array.SetValue(Make(type.GetElementType(), name, owner, depth, prefab, declaring, parts), 0);
                return array;
            }
            if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
            if (type == typeof(Texture2D) || type == typeof(Texture)) return Blank(name);
            if (type == typeof(Sprite)) return Sprite.Create(Blank(name), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
            if (type == typeof(AudioClip)) return AudioClip.Create(name, 441, 1, 44100, false);
            if (type == typeof(TextAsset)) return TextField(name);
            if (type == typeof(TestSceneDataAsset) && sceneDataFile == null) return null;
            if (typeof(ScriptableObject).IsAssignableFrom(type)) return Asset(type);
            if ((type.Namespace ?? "").StartsWith("System") || type == typeof(Component) || type == typeof(Behaviour) || type == typeof(MonoBehaviour)) return null;
            bool isObject = type == typeof(GameObject), isComponent = typeof(Component).IsAssignableFrom(type);
            if (!isObject && !isComponent)
                return typeof(Object).IsAssignableFrom(type) || type.IsAbstract || typeof(Delegate).IsAssignableFrom(type) || type.GetConstructor(Type.EmptyTypes) == null
                    || (!type.IsSerializable && !(type.Namespace ?? "").StartsWith("UnityEngine")) ? null : Activator.CreateInstance(type);
            // a component of this type above the owner is the reference (breaks owner ↔ part cycles)
            for (var up = owner == null || typeof(Transform).IsAssignableFrom(type) ? null : owner.transform.parent; up != null && isComponent; up = up.parent)
                if (up.GetComponent(type) is Component above) return above;
            string key = declaring.FullName + "." + name;
            if (prefab && prefabs.TryGetValue(key, out var made)) return made;
            // UI parts, and any part of a UI object, sit on a RectTransform
            bool rect = type == typeof(RectTransform) || typeof(UnityEngine.EventSystems.UIBehaviour).IsAssignableFrom(type) || (!prefab && owner.transform is RectTransform);
            var go = rect ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
            go.SetActive(false);
            if (!prefab) go.transform.SetParent(owner.transform, false);
            object value = go;
            if (typeof(Transform).IsAssignableFrom(type)) value = go.transform;
            else if (isComponent) value = AddFilled(go, type, depth + 1);
            foreach (var part in parts ?? Type.EmptyTypes) AddFilled(go, part, depth + 1);
            if (prefab) { Host.MarkAsPrefab(go); prefabs[key] = (Object)value; }
            go.SetActive(true);
            return value;
        }

        /// <summary>One instance per asset class, as the project holds one asset file; Resources and fields share it.</summary>
        public static ScriptableObject Asset(Type type)
        {
            type = Concrete(type);
            if (assets.TryGetValue(type, out var asset)) return asset;
            asset = ScriptableObject.CreateInstance(type);
            asset.name = type.Name;
            assets[type] = asset;
            if (asset is AppFeatureAsset)
            {
                var keys = featurePrefabs.ToList();
                Set(asset, "keys", keys.Select(p => p.Key).ToList());
                Set(asset, "elements", keys.Select(p => MakeFeaturePrefab(p.Key, p.Value)).ToArray());
            }
            else if (asset is CameraDefineAsset)
            {
                // one rig per camera behaviour: no VR → screen drag, gyro, Pico gaze, and Unity XR gaze for the other heads
                var heads = Enum.GetValues(typeof(XRHeadDeviceType)).Cast<XRHeadDeviceType>().ToList();
                Set(asset, "headDeviceList", heads);
                Set(asset, "cameraContainerList", heads.Select(h => CameraRig(h == XRHeadDeviceType.None ? typeof(NoVRMainCameraBehaviour)
                    : h == XRHeadDeviceType.SimpleGyroCam ? typeof(SimpleGyroCameraBehaviour) : h == XRHeadDeviceType.PicoHead ? typeof(PicoCameraBehaviour)
                    : typeof(UnityCameraBehaviour))).ToList());
            }
            else if (asset is TestSceneDataAsset && sceneDataFile != null)
                JsonConvert.PopulateObject(File.ReadAllText(sceneDataFile), asset);
            Fill(asset, 0);
            return asset;
        }

        static GameObject MakeFeaturePrefab(string key, Type type)
        {
            var go = new GameObject(key);
            go.SetActive(false);
            AddFilled(go, type, 1);
            Host.MarkAsPrefab(go);
            go.SetActive(true);
            return go;
        }

        /// <summary>CameraContainer prefab: its child "MainCamera" holds the behaviour.</summary>
        static CameraContainer CameraRig(Type behaviour)
        {
            string key = "CameraRig." + behaviour.Name;
            if (prefabs.TryGetValue(key, out var made)) return (CameraContainer)made;
            var go = new GameObject(behaviour.Name + "Container");
            go.SetActive(false);
            var container = go.AddComponent<CameraContainer>();
            var camera = new GameObject("MainCamera");
            camera.SetActive(false);
            camera.transform.SetParent(go.transform, false);
            AddFilled(camera, behaviour, 1);
            camera.SetActive(true);
            Host.MarkAsPrefab(go);
            go.SetActive(true);
            prefabs[key] = container;
            return container;
        }

        static void Set(object target, string field, object value)
        {
            for (var t = target.GetType(); t != null; t = t.BaseType)
                t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)?.SetValue(target, value);
        }

        static object Get(object target, string field)
        {
            for (var t = target.GetType(); t != null; t = t.BaseType)
                if (t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) is FieldInfo f) return f.GetValue(target);
            return null;
        }

        /// <summary>Each "parent part" pair of the component's fields (GameObjects or components): the part moved under the parent.</summary>
        static void Place(Component target, params string[] pairs)
        {
            Transform Part(string field) => Get(target, field) is GameObject go ? go.transform : ((Component)Get(target, field)).transform;
            foreach (var pair in pairs.Select(p => p.Split(' ')))
                Part(pair[1]).SetParent(Part(pair[0]), false);
        }

        static Type Concrete(Type type)
        {
            if (concrete.TryGetValue(type, out var known)) return known;
            if (!type.IsAbstract) return type;
            return projectAssemblies.SelectMany(a => a.GetTypes()).Where(t => !t.IsAbstract && !t.IsGenericTypeDefinition && type.IsAssignableFrom(t))
                .OrderBy(t => t.FullName).FirstOrDefault() ?? type;
        }

        static Type[][] Roots(params Type[][] roots)
        {
            return roots;
        }

        static Texture2D Blank(string name)
        {
            return new Texture2D(4, 4) { name = name };
        }

        /// <summary>appSettingTextAsset: the setting file; other TextAsset fields: the Resources file named as the field without "TextAsset", if any.</summary>
        static TextAsset TextField(string field)
        {
            if (field == "appSettingTextAsset") return LoadText(settingFile);
            var file = Directory.GetFiles(resourcesPath).FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), field.Replace("TextAsset", ""), StringComparison.OrdinalIgnoreCase));
            return file == null ? null : LoadText(file);
        }

        static TextAsset LoadText(string file)
        {
            return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileNameWithoutExtension(file) };
        }

        static string FindResources()
        {
            foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                {
                    var path = Path.Combine(dir.FullName, "001_PanoramaVideoDemo", "Resources");
                    if (Directory.Exists(path)) return path;
                }
            return Path.GetFullPath("Resources");
        }

        // ---- debug commands (the Player reads them on stdin; tests may call Execute directly) ----

        /// <summary>key NAME | click NAME (a dropdown opens its list) | type NAME TEXT | gaze [NAME] | tree; a NAME but type's may hold spaces ("click Second hub")</summary>
        public static void Execute(string line)
        {
            var parts = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return;
            var target = parts.Length > 1 ? GameObject.Find(parts[0] == "type" ? parts[1] : line.Trim().Substring(parts[0].Length).Trim()) : null; // names may hold spaces ("Item 0: ...")
            switch (parts[0])
            {
                case "key":
                    Host.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), parts[1], true));
                    break;
                case "click":
                    // as Unity's EventSystem does, what a handler throws is logged as an exception and the frame goes on
                    try
                    {
                        if (target == null) Debug.LogWarning("Player: no active object " + line);
                        else if (target.GetComponent<Button>() is Button button) button.onClick.Invoke();
                        else if (target.GetComponent<Toggle>() is Toggle toggle) toggle.isOn = !toggle.isOn;
                        else { target.GetComponent<Dropdown>()?.Show(); target.GetComponent<RayInputReaction>()?.Confirm(); }
                    }
                    catch (Exception ex) { Debug.LogException(ex); }
                    break;
                case "type":
                    var field = target?.GetComponent<InputField>();
                    if (field != null) field.text = parts.Length > 2 ? parts[2] : "";
                    break;
                case "gaze":
                    Host.gazeTarget = target?.GetComponent<Collider>();
                    break;
                case "tree":
                    foreach (var root in Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).OrderBy(t => t.GetInstanceID()))
                        Print(root, 0);
                    break;
                default:
                    Debug.LogWarning("Player: unknown command " + line);
                    break;
            }
        }

        static void Print(Transform node, int indent)
        {
            var parts = node.GetComponents<Component>().Where(c => !(c is Transform)).Select(c =>
            {
                var text = c.GetType().GetProperties().FirstOrDefault(p => p.Name == "text" && p.PropertyType == typeof(string) && p.GetIndexParameters().Length == 0)?.GetValue(c) as string;
                if (c is Renderer r && r.enabled && r.sharedMaterial is Material m) // the material, its texture's size and keywords
                    text = string.Join(" ", new[] { m.name, m.mainTexture == null ? "" : m.mainTexture.width + "x" + m.mainTexture.height }.Concat(m.shaderKeywords)).Trim();
                if (c is VideoPlayer v) // time, length and state
                    text = v.time.ToString("F1") + "/" + v.length.ToString("F1") + "s" + (v.isPlaying ? " playing" : "") + (v.GetDirectAudioMute(0) ? " muted" : "");
                if (c is AudioSource a && a.clip != null)
                    text = a.clip.name + " " + a.time.ToString("F1") + "s" + (a.isPlaying ? " playing" : "") + (a.mute ? " muted" : "");
                return c.GetType().Name + (c is Behaviour b && !b.enabled ? " (off)" : "") + (text == null ? "" : " \"" + text.Replace("\n", "\\n") + "\"");
            });
            Console.WriteLine(new string(' ', indent * 2) + node.name + (node.localPosition == Vector3.zero || node is RectTransform ? "" : " @" + node.localPosition) + " [" + string.Join(", ", parts) + "]");
            foreach (Transform child in node)
                if (child.gameObject.activeSelf) Print(child, indent + 1);
        }
    }
}
