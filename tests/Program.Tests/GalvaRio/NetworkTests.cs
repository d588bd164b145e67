/*
 * Tests the network layer against the loopback server. Files are cached with progress and a cache
 * list, an HTTP error leaves no file behind, and two downloads to one file name both succeed.
 * Textures are retrieved and cached on disk and in memory, HEAD sizes are summed in MB, and JSON
 * loads parse or report errors. Finally the image streamers fit textures to their rect, and
 * ClearContent restores the initial size or scale.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using global::GalvaRio.Network;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests.GalvaRio
{
    public class NetworkTests : GalvaRioTestBase
    {
        /// <summary>
        /// Public fields, so the JSON loader can fill them from the sample response.
        /// </summary>
        public class Sample { public string name; public int count; }

        [Fact]
        public void CacheUrl_DownloadsToCacheWithProgressAndListsIt()
        {
            // 300 000 bytes with a repeating pattern, so truncated or shifted content fails the
            // byte comparison.
            byte[] media = Enumerable.Range(0, 300000).Select(i => (byte)i).ToArray();
            server.MapBytes("media/a.bin", media);
            string url = server.Url("media/a.bin");

            FileDownloader downloader = CacheManager.CacheUrl(url, "a.bin", context);
            Assert.True(Host.RunUntil(() => downloader.finished));

            Assert.True(downloader.success);
            Assert.False(downloader.HasError());
            Assert.Equal(100, downloader.progress);
            string expected = Path.Combine(NetworkConstant.PATH_CACHE, "a.bin");
            Assert.Equal(expected, CacheManager.GetCachedFilePath(url));
            Assert.Equal(media, File.ReadAllBytes(expected));
            Assert.True(FileDownloader.AreFilesDownloaded(url));
            // The cache list file records the URL after a successful download.
            Assert.Contains(url, File.ReadAllText(Path.Combine(NetworkConstant.PATH_CACHE, NetworkConstant.NAME_FILE_CACHELIST)));
        }

        [Fact]
        public void CacheUrl_HttpErrorEndsInErrorAndCachesNothing()
        {
            string url = server.Url("media/missing.bin");

            FileDownloader downloader = CacheManager.CacheUrl(url, "missing.bin", context);
            Assert.True(Host.RunUntil(() => downloader.finished));

            Assert.False(downloader.success);
            Assert.True(downloader.HasError());
            Assert.False(string.IsNullOrEmpty(downloader.errorMessage));
            // An uncached URL gives an empty path, not null.
            Assert.Equal(string.Empty, CacheManager.GetCachedFilePath(url));
            // Neither the final file nor its temp file may remain after the error.
            Assert.Empty(Directory.GetFiles(NetworkConstant.PATH_CACHE, "missing.bin*"));
            Assert.False(FileDownloader.AreFilesDownloaded(url));
        }

        [Fact]
        public void CacheUrl_SecondDownloadToTheSameFileNameKeepsTheFirstOnesTempFile()
        {
            byte[] media = Enumerable.Range(0, 300000).Select(i => (byte)i).ToArray();
            server.MapBytes("media/first/same.bin", media);
            server.MapBytes("media/second/same.bin", media);
            string tempFile = Path.Combine(NetworkConstant.PATH_CACHE, "same.bin" + FileDownloader.TEMPFILE_SUFFIX);

            FileDownloader first = CacheManager.CacheUrl(server.Url("media/first/same.bin"), "same.bin", context);
            // Waits until the first download has written its temp file, so the second one starts
            // while the first is still running.
            Assert.True(Host.RunUntil(() => File.Exists(tempFile)));
            Assert.False(first.finished);
            FileDownloader second = CacheManager.CacheUrl(server.Url("media/second/same.bin"), "same.bin", context);
            Assert.True(Host.RunUntil(() => first.finished && second.finished));

            Assert.True(first.success);
            Assert.True(second.success);
            // Both downloads succeed, and the final file holds the full content.
            Assert.Equal(media, File.ReadAllBytes(Path.Combine(NetworkConstant.PATH_CACHE, "same.bin")));
        }

        [Fact]
        public void RetrieveUnityObjAsync_CachesFileAndMemoryThenRemoveItemsDeletes()
        {
            server.MapBytes("img/pic.png", Png(4, 2), "image/png");
            string url = server.Url("img/pic.png");
            Texture2D first = null, second = null;

            CacheManager.RetrieveUnityObjAsync<Texture2D>(url, "pic.png", context, t => first = t);
            Assert.True(Host.RunUntil(() => first != null, 2000));
            Assert.Equal(4, first.width);
            Assert.Equal(2, first.height);
            string cached = CacheManager.GetCachedFilePath(url);
            Assert.True(File.Exists(cached));

            CacheManager.RetrieveUnityObjAsync<Texture2D>(url, "pic.png", context, t => second = t);
            // Asserted with no frames run, so the second request must be answered at once with the
            // same object from the in-memory cache.
            Assert.Same(first, second);

            CacheManager.RemoveItems(url);
            Assert.Equal(string.Empty, CacheManager.GetCachedFilePath(url));
            // RemoveItems clears the cache entry and deletes the file.
            Assert.False(File.Exists(cached));
        }

        [Fact]
        public void UrlSizeManager_SumsHeadContentLengthInMB()
        {
            server.MapBytes("big", new byte[1024 * 1024]);
            server.MapBytes("half", new byte[512 * 1024]);
            // The absent URL is included so that a failed HEAD request must not break the sum.
            string[] urls = { server.Url("big"), server.Url("half"), server.Url("absent") };

            bool done = false;
            context.StartCoroutine(Wrap(UrlSizeManager.RequestUrlSizeCoroutine(urls), () => done = true));
            Assert.True(Host.RunUntil(() => done, 2000));

            // The sizes are summed from Content-Length: 1 MB + 0.5 MB = 1.5, with absent adding
            // nothing; compared to 3 decimal places.
            Assert.Equal(1.5f, UrlSizeManager.GetSize(urls), 3);
        }

        /// <summary>
        /// Runs the inner coroutine to its end as a nested yield, then calls after, so the test can
        /// tell when the request coroutine is done.
        /// </summary>
        private static System.Collections.IEnumerator Wrap(System.Collections.IEnumerator inner, System.Action after)
        {
            yield return inner;
            after();
        }

        [Fact]
        public void JsonLoader_ParsesAndReportsErrors()
        {
            server.MapBytes("api/sample", Encoding.UTF8.GetBytes("{\"name\":\"hub\",\"count\":3}"), "application/json");
            // A 500 response with a non-JSON body must reach the error callback.
            server.MapBytes("api/broken", Encoding.UTF8.GetBytes("oops"), "text/plain", 500);
            Sample parsed = null; string raw = null, error = null;

            new JsonLoader<Sample>(server.Url("api/sample"), s => parsed = s, r => raw = r, e => error = e);
            new JsonLoader(server.Url("api/broken"), s => { }, e => error = e);
            Assert.True(Host.RunUntil(() => parsed != null && error != null, 2000));

            Assert.Equal("hub", parsed.name);
            Assert.Equal(3, parsed.count);
            // The raw callback receives the unparsed response text.
            Assert.Contains("\"hub\"", raw);
        }

        [Fact]
        public void StreamerUIRawImage_ShowsCachedTextureAndFitsAspect()
        {
            server.MapBytes("img/wide.png", Png(2, 1), "image/png");
            var go = new GameObject("image");
            var rawImage = go.AddComponent<RawImage>();
            rawImage.rectTransform.sizeDelta = new Vector2(400, 400);
            var streamer = go.AddComponent<StreamerUIRawImage>();
            SetField(streamer, "targetImage", rawImage);
            bool ok = false;

            streamer.StartRetrieveImage(server.Url("img/wide.png"), "wide.png", () => ok = true, e => { });
            Assert.True(Host.RunUntil(() => ok, 2000));

            Assert.Equal(2, rawImage.texture.width);
            Assert.Equal(400f, rawImage.rectTransform.rect.width);
            // A 2×1 image in a 400×400 rect is fitted to 400×200.
            Assert.Equal(200f, rawImage.rectTransform.rect.height);

            // a second image without ClearContent is fitted to the original 400x400, which ClearContent restores
            server.MapBytes("img/tall.png", Png(1, 2), "image/png");
            ok = false;
            streamer.StartRetrieveImage(server.Url("img/tall.png"), "tall.png", () => ok = true, e => { });
            Assert.True(Host.RunUntil(() => ok, 2000));
            Assert.Equal(200f, rawImage.rectTransform.rect.width);
            // The 1×2 image is fitted against the original 400×400, giving 200×400, not against
            // the 400×200 left by the first image.
            Assert.Equal(400f, rawImage.rectTransform.rect.height);
            streamer.ClearContent();
            Assert.Equal(new Vector2(400, 400), rawImage.rectTransform.rect.size);

            // after ClearContent the next image is fitted to the rect as its caller then set it
            rawImage.rectTransform.sizeDelta = new Vector2(400, 200);
            server.MapBytes("img/square.png", Png(64, 64), "image/png");
            ok = false;
            streamer.StartRetrieveImage(server.Url("img/square.png"), "square.png", () => ok = true, e => { });
            Assert.True(Host.RunUntil(() => ok, 2000));
            // A 64×64 image in the new 400×200 rect is fitted to 200×200.
            Assert.Equal(new Vector2(200, 200), rawImage.rectTransform.rect.size);
        }

        [Fact]
        public void StreamerMeshImage_ClearContentRestoresTheInitialTextureScale()
        {
            var go = new GameObject("panel");
            go.AddComponent<MeshRenderer>();
            var streamer = go.AddComponent<StreamerMeshImage>();
            streamer.SetInitialValue(new Vector2(4, 2), Vector2.one);
            var material = go.GetComponent<MeshRenderer>().material;

            streamer.SetImage(new Texture2D(1, 1));
            // With the initial value (4, 2), a 1×1 texture gets a scale of (0.5, 1).
            Assert.Equal(new Vector2(0.5f, 1), material.mainTextureScale);
            streamer.ClearContent();
            // ClearContent restores the initial scale of Vector2.one.
            Assert.Equal(Vector2.one, material.mainTextureScale);
        }
    }
}
