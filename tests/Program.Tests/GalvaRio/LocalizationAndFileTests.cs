/*
 * Checks the localization lookup on a registered resource, and the FileManager save, load, size,
 * move and delete calls on the test's temporary data path.
 */
using System.IO;
using global::GalvaRio;
using global::GalvaRio.IO;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Program.Tests.GalvaRio
{
    public class LocalizationAndFileTests : GalvaRioTestBase
    {
        [Fact]
        public void LocalizeReader_FindsFormatsAndFallsBackToKey()
        {
            // Registers a loader for the localization list resource that LocalizeReader reads.
            Host.RegisterResource("Localization/LocalizationList", () => new TextAsset(
                "{\"en-US\": {\"OK\": \"OK\", \"Size\": \"Size: {0} MB of {1}\"}, \"de-DE\": {\"OK\": \"Gut\"}}"));

            Assert.Equal("OK", LocalizeReader.GetString("OK"));
            // The arguments fill {0} and {1} in order.
            Assert.Equal("Size: 12 MB of 3", LocalizeReader.GetString("Size", new[] { "12", "3" }));
            // A key missing from the list is returned unchanged.
            Assert.Equal("Unknown_Key", LocalizeReader.GetString("Unknown_Key"));
        }

        [Fact]
        public void FileManager_SavesLoadsMovesSizesAndDeletes()
        {
            // Neither folder exists yet, so Save must create them.
            string path = Path.Combine(dataPath, "a", "b", "data.json");
            string moved = Path.Combine(dataPath, "c", "moved.json");

            FileManager.Save("{\"x\":1}", path);
            Assert.True(FileManager.ExistFile(path, true));
            Assert.Equal("{\"x\":1}", FileManager.LoadFileText(path));
            // {"x":1} is 7 bytes.
            Assert.Equal(7, FileManager.GetFileSize(path));

            FileManager.MoveFile(path, moved);
            Assert.False(FileManager.ExistFile(path));
            Assert.True(FileManager.ExistFile(moved));

            FileManager.DeleteFile(moved);
            // Deleting a second time, when the file is already gone, must not throw.
            FileManager.DeleteFile(moved);
            Assert.False(FileManager.ExistFile(moved));
            // A missing file reports a size of 0.
            Assert.Equal(0, FileManager.GetFileSize(moved));
        }
    }
}
