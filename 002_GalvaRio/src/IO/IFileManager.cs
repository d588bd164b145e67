/*
 * Defines the file operations a storage back end must offer: saving text or bytes, reading text,
 * deleting, copying and moving files, copying directories, checking whether a file exists and
 * reading its size. Every method takes full paths, so callers must build the complete path before
 * calling.
 */
namespace GalvaRio.IO
{
    /// <summary>
    /// Interface of IO intializing operation
    /// </summary>
    public interface IFileManager
    {
        /// <summary>
        /// Save content into the file at the given path
        /// </summary>
        /// <param name="content">Content to save</param>
        /// <param name="fullFilePath">Target file path</param>
        void Save(string content, string fullFilePath);

        /// <summary>
        /// Byte-array overload for binary content, taking the same full-path argument as the text
        /// Save.
        /// </summary>
        void Save(byte[] content, string fullFilePath);

        string LoadFileText(string fullFilePath);

        void DeleteFile(string fullFilePath);

        /// <summary>
        /// Both CopyFile and MoveFile take the source path first and the destination path second.
        /// </summary>
        void CopyFile(string oldFilePath, string newFilePath);
        void MoveFile(string sourceFileName, string destFileName);

        /// <summary>
        /// Copy a directory (with files)
        /// </summary>
        /// <param name="sourceDirName">Path source</param>
        /// <param name="destDirName">Target path</param>
        /// <param name="copySubDirs">whether to copy subdirectories</param>
        void CopyDirectory(string sourceDirName, string destDirName, bool copySubDirs = true);

        /// <summary>
        /// Does the file exist?
        /// </summary>
        /// <param name="fullFilePath">file path</param>
        /// <param name="checkSize">file if the size is not zero</param>
        /// <returns></returns>
        bool ExistFile(string fullFilePath, bool checkSize = false);

        /// <summary>
        /// Get document information (size)
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        int GetFileSize(string filePath);
    }
}
