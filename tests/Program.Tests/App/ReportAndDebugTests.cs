/*
 * Runs two end-to-end checks on a running app session. In the first, a component throws once in
 * Update after the device has registered in the hub library, and the test expects the loopback
 * server to hold a single JSON report with the registration code, the device model and the
 * exception message. In the second, the API test scene checks the server's media endpoint three
 * times: as served, after media 101 is removed from the root document, and after the server has
 * stopped. Each outcome is read from the scene's output text.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using PanoramaVideoDemo;
using Player;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests.App
{
    /// <summary>A20: exception reports; D1: the API data check of ApiV5TestScript.</summary>
    public class ReportAndDebugTests
    {
        /// <summary>A component that throws once in Update, as a faulty script would.</summary>
        public class ThrowOnce : MonoBehaviour
        {
            /// <summary>
            /// Set on the first Update so only that frame throws, and later frames run normally
            /// while the test waits for the report.
            /// </summary>
            bool thrown;
            void Update() { if (!thrown) { thrown = true; throw new InvalidOperationException("component failed"); } }
        }

        [Fact]
        public void AnExceptionInAComponentIsReportedOnceWithTheDeviceCode()
        {
            using var app = new AppSession(multiHub: true);
            app.Start();
            // Both conditions are needed: the report is checked against the registration code, so
            // the code must be non-empty before the failure is caused.
            app.RunUntil(() => app.sceneName == AppConstant.SCENE_NAME_PROJECT_LIBRARY
                && !string.IsNullOrEmpty(DataContainer.instance.registryData.registrationCode), "the device registered in the hub library");
            string code = DataContainer.instance.registryData.registrationCode;

            new GameObject("faulty").AddComponent<ThrowOnce>();
            app.RunUntil(() => app.Reports.Length > 0, "the report on the server");
            // The extra 60 frames give a second report time to arrive, so Assert.Single can catch
            // a duplicate instead of passing on the first report alone.
            app.RunFrames(60);

            var report = JObject.Parse(Assert.Single(app.Reports));
            Assert.Equal(code, (string)report["deviceCode"]);
            // The same code must also be in the server's devices file, tying the report to a
            // device the server registered.
            Assert.Contains(code, File.ReadAllText(app.server.DevicesFile));
            Assert.Contains("component failed", (string)report["techMsg"]);
            Assert.Equal(SystemInfo.deviceModel, (string)report["deviceName"]);
        }

        [Fact]
        public void ApiCheckPassesTheSampleHubAndListsProblemsAndNetworkErrors()
        {
            using var app = new AppSession();
            app.Start(AppHost.SCENE_NAME_API_TEST).RunFrames(1);
            var output = AppSession.Find("apiDeserializeOutput").GetComponent<Text>();
            string Check(string url)
            {
                // Cleared first so the RunUntil below waits for this run's result, not the text
                // left by the previous check.
                output.text = "";
                app.Command("type apiInput " + url);
                app.Command("click startButton");
                app.RunUntil(() => output.text != "", "the check's output");
                return output.text;
            }

            Assert.Equal("looks good, no error", Check(app.server.BaseUrl + "/api/v5/media").Trim());
            Assert.StartsWith("{\"success\":true", AppSession.Find("apiResponseOutput").GetComponent<Text>().text);

            var doc = app.RootDocument;
            ((JArray)doc["media"]).First(m => (int)m["mediaId"] == 101).Remove();   // the start scene's video
            // Assigned back so the server serves the edited document; removing the entry from the
            // parsed copy alone changes nothing on the server.
            app.RootDocument = doc;
            Assert.Contains("media source not found, target media Id=101", Check(app.server.BaseUrl + "/api/v5/media"));

            // With the server down, the same URL now fails at the network level, which the check
            // reports as a connection error rather than a data problem.
            app.StopServer();
            Assert.Contains("Internet or Server failed", Check(app.server.BaseUrl + "/api/v5/media"));
        }
    }
}
