using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using ContentServer;
using Newtonsoft.Json.Linq;
using PanoramaVideoDemo;
using Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;
using Object = UnityEngine.Object;

namespace Program.Tests.App
{
    /// <summary>
    /// The app started in-process as the Player starts it: a copy of the sample hub served by the replacement
    /// server on a free loopback port, a fresh engine and fresh static app state, the Player's scene table,
    /// and a data folder that survives Restart (a second start of the app on the same device).
    /// </summary>
    public sealed class AppSession : IDisposable
    {
        public static readonly string repoRoot = FindRoot();
        public readonly string root = Path.Combine(Path.GetTempPath(), "app-test-" + Guid.NewGuid().ToString("N"));
        public string hubDir => Path.Combine(root, "hub");
        public string dataDir => Path.Combine(root, "data");
        public string settingFile => Path.Combine(root, "AppSetting.json");
        public HubServer server { get; private set; }
        public readonly List<string> log = new List<string>();
        readonly bool multiHub;

        /// <param name="multiHub">the app setting's enableMultiHub</param>
        /// <param name="editHub">changes to the hub copy before the server starts</param>
        public AppSession(bool multiHub = false, Action<AppSession> editHub = null)
        {
            this.multiHub = multiHub;
            CopyDirectory(Path.Combine(repoRoot, "stubs", "ContentServer", "hub"), hubDir);
            Directory.CreateDirectory(dataDir);
            editHub?.Invoke(this);
            StartServer();
            var setting = JObject.Parse(File.ReadAllText(Path.Combine(AppHost.resourcesPath, "AppSetting.json")));
            setting["apiUrl"] = server.BaseUrl;
            setting["enableMultiHub"] = multiHub;
            File.WriteAllText(settingFile, setting.ToString());
        }

        public void StartServer() { server = HubServer.Start(hubDir, server?.Port ?? 0, Path.Combine(root, "state")); }

        public void StopServer() { server.Stop(); }

        /// <summary>Starts (or starts again) the app at a scene, as a new run of the Player on this data folder.</summary>
        public AppSession Start(string scene = AppConstant.SCENE_NAME_SPLASH, string sceneDataFile = null)
        {
            Host.Reset();
            Host.persistentDataPath = dataDir;
            Application.logMessageReceived += (text, stack, type) => { lock (log) log.Add(type + ": " + text + (type == LogType.Exception ? "\n" + stack : "")); };
            AppHost.Register(settingFile, sceneDataFile);
            ResetStatics(typeof(AppManager).Assembly, typeof(global::GalvaRio.GalvaRioUtility).Assembly);
            SceneManager.LoadScene(scene);
            return this;
        }

        /// <summary>Steps frames until the condition holds; fails the test with the last log lines when it doesn't.</summary>
        public void RunUntil(Func<bool> condition, string what, int maxFrames = 6000)
        {
            if (!Host.RunUntil(condition, maxFrames))
                Assert.Fail("not reached: " + what + " (scene " + sceneName + ")\n" + string.Join("\n", log.Skip(Math.Max(0, log.Count - 25))));
        }

        public void RunFrames(int frames) { for (int i = 0; i < frames; i++) Host.Step(); }

        public string sceneName => SceneManager.GetActiveScene().name;

        /// <summary>A first start (in multi-hub: picking the first hub) that answers the download dialog and runs until the hub's start scene is open.</summary>
        public AppSession StartToFirstScene()
        {
            Start();
            if (multiHub)
            {
                RunUntil(() => Find("Sample hub") != null, "the hub library");
                Command("click Sample hub");
            }
            RunUntil(() => Find("buttonDownload") != null, "the download dialog");
            Command("click buttonDownload");
            RunUntil(() => MediaSceneScriptBase.currentScene != null && MediaSceneScriptBase.currentScene.isOpen, "the start scene open");
            return this;
        }

        public void Command(string line) { AppHost.Execute(line); }

        /// <summary>The active object of that name, or null.</summary>
        public static GameObject Find(string name) =>
            Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).FirstOrDefault(g => g.name == name && g.activeInHierarchy);

        public static T FindComponent<T>() where T : Component => Object.FindObjectOfType<T>();

        public JObject RootDocument
        {
            get => JObject.Parse(File.ReadAllText(Path.Combine(hubDir, "root.json")));
            set => File.WriteAllText(Path.Combine(hubDir, "root.json"), value.ToString());
        }

        public string[] Reports => File.Exists(server.ReportsFile) ? File.ReadAllLines(server.ReportsFile) : new string[0];

        public void Dispose()
        {
            server?.Stop();
            Host.Reset();
            try { Directory.Delete(root, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
        }

        /// <summary>
        /// A new run of the app in the same process: the static state of the app and the library is set back to
        /// what a fresh process has (fields cleared, static constructors run again).
        /// </summary>
        internal static void ResetStatics(params Assembly[] assemblies)
        {
            var types = assemblies.SelectMany(a => a.GetTypes()).Where(t => !t.ContainsGenericParameters).ToList();
            const BindingFlags flags = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            foreach (var type in types)
                foreach (var field in type.GetFields(flags).Where(f => !f.IsLiteral && !f.IsInitOnly))
                    field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
            foreach (var type in types.Where(t => t.TypeInitializer != null).OrderBy(t => t == typeof(DataContainer) ? 1 : 0))
                unsafe { ((delegate*<void>)type.TypeInitializer.MethodHandle.GetFunctionPointer())(); } // runs the body again
        }

        static string FindRoot()
        {
            var dir = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "Program.slnx"))) dir = Path.GetDirectoryName(dir);
            return dir;
        }

        static void CopyDirectory(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (var file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            {
                var target = Path.Combine(to, Path.GetRelativePath(from, file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
        }
    }
}
