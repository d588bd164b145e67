/*
 * Static entry to the file operations of IFileManager, served by LocalFileManager.
 */
namespace GalvaRio.IO
{
    public static class FileManager
    {
        /// <summary>
        /// One LocalFileManager, made when the class is first used, serves every call here; each
        /// wrapper only forwards, so paths, errors and defaults behave exactly as in
        /// LocalFileManager.
        /// </summary>
        private static readonly IFileManager manager = new LocalFileManager();

        public static void Save(string content, string fullFilePath) { manager.Save(content, fullFilePath); }

        public static string LoadFileText(string fullFilePath) { return manager.LoadFileText(fullFilePath); }

        public static void DeleteFile(string fullFilePath) { manager.DeleteFile(fullFilePath); }

        public static void MoveFile(string sourceFileName, string destFileName) { manager.MoveFile(sourceFileName, destFileName); }

        /// <summary>
        /// With checkSize true, an existing file of 0 bytes also counts as missing.
        /// </summary>
        public static bool ExistFile(string fullFilePath, bool checkSize = false) { return manager.ExistFile(fullFilePath, checkSize); }

        public static int GetFileSize(string filePath) { return manager.GetFileSize(filePath); }
    }
}
