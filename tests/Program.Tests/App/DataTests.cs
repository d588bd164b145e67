/*
 * Tests the data layer under the app's jobs. Each test that needs the server starts the app in its
 * API test scene on a copy of the sample hub, with root.json optionally edited before the server
 * starts. It then fetches and converts the served v5 root through the app's own service and
 * asserts on the converted scenes, media qualities and saved scene files. The quality fallback
 * test builds its media sources by hand and needs no session.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using PanoramaVideoDemo;
using PanoramaVideoDemo.MediaInteractive.Hotspot;
using PanoramaVideoDemo.Model;
using PanoramaVideoDemo.Service;
using Player;
using UnityEngine;
using Xunit;

namespace Program.Tests.App
{
    /// <summary>Rules under the jobs: v5 conversion, quality choice, saved data.</summary>
    public class DataTests
    {
        /// <summary>The served root fetched and converted by the app (RetrieveAPIV5Root → ConvertApiV5Root).</summary>
        static ConvertedRootDataModel Fetch(AppSession app)
        {
            // The result arrives through a callback rather than a return value, because the
            // request only completes as frames are stepped. RunUntil pumps the host until the
            // success callback has set result, and the error callback fails the test at once with
            // its code and technical message.
            ConvertedRootDataModel result = null;
            APICommunicationService.RetrieveAPIV5Root(app.server.BaseUrl + "/api/v5/media", (raw, api, converted) => result = converted,
                (code, user, tech, stack) => Assert.Fail(code + " " + tech));
            app.RunUntil(() => result != null, "the converted root");
            return result;
        }

        /// <summary>
        /// Starting at the API test scene and stepping one frame gives a running app with its
        /// statics reset and its data folder set, without going through the splash, so data calls
        /// can be made directly.
        /// </summary>
        static AppSession StartData(System.Action<AppSession> editHub = null)
        {
            var app = new AppSession(editHub: editHub);
            app.Start(AppHost.SCENE_NAME_API_TEST).RunFrames(1);
            return app;
        }

        /// <summary>
        /// RootDocument reads and parses root.json on each get, so the edit is made on one parsed
        /// copy and the whole document is written back afterwards.
        /// </summary>
        static void EditRoot(AppSession app, System.Action<JObject> edit) { var doc = app.RootDocument; edit(doc); app.RootDocument = doc; }

        /// <summary>
        /// Scenes are matched by their sceneId field, not by their position in the array; First
        /// throws if no scene has that id.
        /// </summary>
        static JObject Scene(JObject doc, int id) => (JObject)doc["scenes"].First(s => (int)s["sceneId"] == id);

        [Fact]
        public void SampleHubConvertsScenesMediaEndActionsAndHotspots()
        {
            // Icon 999 is put on scene 5's first hotspot marker so the converter meets a media id
            // the hub does not define, which is what the DoesNotContain and Contains pair further
            // down checks.
            using var app = StartData(a => EditRoot(a, d => Scene(d, 5)["hotspots"][0]["marker"]["icon"] = 999));
            var c = Fetch(app);
            SceneDataModel S(int id) => c.sceneDataList.Single(s => s.id == id);

            Assert.Equal(1, c.startSceneId);
            // The ids are sorted before comparing, so only the set of seven scenes is asserted,
            // not the order of the converted list.
            Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 7 }, c.sceneDataList.Select(s => s.id).OrderBy(i => i));
            // end actions: n → forward to n, -1 → back, own id → loop without a command; resetHiddenScenes → clearWatchCount at start
            Assert.Equal((CommandType.forward, 2), (S(1).endSceneCommand.type, S(1).endSceneCommand.parameters.targetSceneEntry.targetSceneId));
            Assert.Equal(CommandType.back, S(2).endSceneCommand.type);
            Assert.True(S(3).loop);
            Assert.Equal(CommandType.none, S(3).endSceneCommand.type);
            Assert.Equal(CommandType.clearWatchCount, S(4).startSceneCommand.type);
            // qualities: main video raw (no max decided yet), image res4k, native raw, icons thumb, video box HD
            Assert.Equal((MediaViewType.sphere, MediaStereoType.leftRight), (c.mediaSourceDict[102].viewType, c.mediaSourceDict[102].stereoType));
            // The qualities are sorted so the check does not depend on the order the converter
            // added them; the expected array is written in that sorted order.
            Assert.Equal(new[] { MediaQualityType.raw, MediaQualityType.resHD, MediaQualityType.thumb }, S(1).requiredResourcesDict[101].OrderBy(q => q));
            Assert.Equal(new[] { MediaQualityType.res4k }, S(4).requiredResourcesDict[104]);
            Assert.Equal(new[] { MediaQualityType.raw }, S(6).requiredResourcesDict[110]);
            Assert.Equal(new[] { MediaQualityType.thumb }, S(1).requiredResourcesDict[109]);
            // an unknown media id is dropped and listed for deletion
            Assert.DoesNotContain(999, S(5).requiredResources);
            Assert.Contains(999, c.mediaSourceDeleteSet);
            // hotspots: plain marker data, hotspot models by type
            Assert.Equal(new[] { "menu", "mediaLink", "videoBox", "markerImage", "settings" }, S(1).mediaInteractions.Select(m => m.miType));
            Assert.Equal("Plain marker", S(1).mediaInteractions[3].miAdditionalData["showText"]);
            Assert.Contains("MenuModel", S(1).mediaInteractions[0].miAdditionalData.Keys);
            Assert.Contains("HotspotQuizModel", S(3).mediaInteractions[0].miAdditionalData.Keys);
            var link = (HotspotData)S(2).mediaInteractions.Single(m => m.miType == "externalLink").miAdditionalData["HotspotModel"];
            Assert.Equal(HotspotTriggerType.gazeDelay, link.markerTrigger);
            var jump = (HotspotData)S(1).mediaInteractions[1].miAdditionalData["HotspotModel"];
            // The jump link carries both target scene 2 and a start offset of 1500 ms, compared as
            // one tuple.
            Assert.Equal((2, 1500), (jump.sceneEntry.targetSceneId, jump.sceneEntry.targetSceneStartTimeMs));
            // linked scenes: reachable by links, controls and end actions, through the linked scenes' own links, without itself
            Assert.Equal(new[] { 2 }, S(1).linkedScenes);
            Assert.Equal(new[] { 1, 2, 5 }, S(4).linkedScenes.OrderBy(i => i));
        }

        [Fact]
        public void MediaQualityFallsBackLowerThenHigherThenRaw()
        {
            // Source builds a media source with id 7 and file a.mp4 and fills urls only for the
            // given qualities, so each case controls which qualities exist.
            MediaSourceData Source(MediaSourceType type, params MediaQualityType[] qualities)
            {
                var m = new MediaSourceData(7, type, "a.mp4", MediaViewType.sphere, MediaStereoType.none);
                foreach (var q in qualities) m.urls[q] = "http://h/" + q;
                return m;
            }
            var video = Source(MediaSourceType.video, MediaQualityType.raw, MediaQualityType.resFullHD, MediaQualityType.resHD);
            // Three fallback cases. Asked for res4k with resFullHD and resHD present, it returns
            // the nearest lower, resFullHD. Asked for resHD when only res2k lies above it, it
            // returns the higher res2k. With no urls at all, it returns raw.
            Assert.Equal(MediaQualityType.resFullHD, MediaQualityHelperService.GetQuality_MainMedia(video, MediaQualityType.res4k));
            Assert.Equal(MediaQualityType.res2k, MediaQualityHelperService.GetQuality_MainMedia(Source(MediaSourceType.video, MediaQualityType.raw, MediaQualityType.res2k), MediaQualityType.resHD));
            Assert.Equal(MediaQualityType.raw, MediaQualityHelperService.GetQuality_MainMedia(Source(MediaSourceType.video), MediaQualityType.resHD));
            // images ignore the asked maximum: res4k (the stand-in takes 8192 textures)
            Assert.Equal(MediaQualityType.res4k, MediaQualityHelperService.GetQuality_MainMedia(Source(MediaSourceType.image, MediaQualityType.raw, MediaQualityType.res4k, MediaQualityType.resHD), MediaQualityType.resHD));
            // a URL of the asked quality is taken as is, a missing one goes through the fallback; video res files end in .mp4
            Assert.Equal(("http://h/resHD", "7_resHD_a_mp4.mp4"), (video.GetAppropriateURL(MediaQualityType.resHD).url, video.GetAppropriateURL(MediaQualityType.resHD).fileName));
            // res3k has no URL, so GetAppropriateURL falls back to resFullHD, the nearest lower
            // quality present.
            Assert.Equal("http://h/resFullHD", video.GetAppropriateURL(MediaQualityType.res3k).url);
        }

        [Fact]
        public void SavedSceneDataKeepsVectorsColorsAndEnumsByName()
        {
            using var app = StartData();
            var quizScene = Fetch(app).sceneDataList.Single(s => s.id == 3);
            // SaveData writes the scene to its filePath; the assertions then read the raw JSON
            // text, checking the serialized form and not just a round trip.
            quizScene.SaveData();
            string text = File.ReadAllText(quizScene.filePath);
            // The regexes allow any whitespace between tokens, since only the keys and how their
            // values are nested are fixed.
            Assert.Contains("\"markerTrigger\": \"gazeDelay\"", text);
            Assert.Matches("\"rightBackgroundColor\": \\{\\s*\"r\": [0-9.]+,\\s*\"g\"", text);
            Assert.Matches("\"size\": \\{\\s*\"x\": 0.5,\\s*\"y\": 0.5,\\s*\"z\": 0.0\\s*\\}", text);

            var loaded = SceneDataModel.LoadData(new SceneDataModel(3, quizScene.current), false);
            var mi = loaded.mediaInteractions[0];
            Assert.Equal(quizScene.mediaInteractions[0].miPhysicData.size, mi.miPhysicData.size);
            // After loading, the additional data is converted to HotspotData_Quiz before its
            // answer color is compared with the original typed model.
            var quiz = AppUtility.JObjectToObject<HotspotData_Quiz>(mi.miAdditionalData["HotspotQuizModel"]);
            Assert.Equal(((HotspotData_Quiz)quizScene.mediaInteractions[0].miAdditionalData["HotspotQuizModel"]).answerStyle.rightBackgroundColor, quiz.answerStyle.rightBackgroundColor);
            // Media 103 keeps its raw quality through save and load.
            Assert.Equal(MediaQualityType.raw, loaded.requiredResourcesDict[103].Single());

            // a broken file gives the initial data back (and is rewritten); a missing one gives null without auto-create
            File.WriteAllText(quizScene.filePath, "{ broken");
            // watchCount 42 is set only on the initial model passed in. Reading 42 back from the
            // broken file shows the initial data was returned, and the next line shows it was also
            // written to the file.
            Assert.Equal(42, SceneDataModel.LoadData(new SceneDataModel(3, quizScene.current) { watchCount = 42 }).watchCount);
            Assert.Contains("\"watchCount\": 42", File.ReadAllText(quizScene.filePath));
            Assert.Null(SceneDataModel.LoadData(new SceneDataModel(99, false), false));
        }
    }
}
