/*
 * IFileManager on the local file system (System.IO). Saving creates missing folders, deleting a
 * missing file does nothing, and sizes above int.MaxValue are capped rather than wrapped.
 */
using System;
using System.IO;

namespace GalvaRio.IO
{
    public class LocalFileManager : IFileManager
    {
        public void Save(string content, string fullFilePath)
        {
            // The folder must exist before writing, since File.WriteAllText fails on a missing
            // directory.
            CreateParentFolder(fullFilePath);
            // Null content writes an empty file.
            File.WriteAllText(fullFilePath, content ?? string.Empty);
        }

        public void Save(byte[] content, string fullFilePath)
        {
            CreateParentFolder(fullFilePath);
            File.WriteAllBytes(fullFilePath, content ?? new byte[0]);
        }

        public string LoadFileText(string fullFilePath)
        {
            return File.ReadAllText(fullFilePath);
        }

        public void DeleteFile(string fullFilePath)
        {
            // The check also turns a null or empty path into a no-op instead of an exception from
            // File.Delete.
            if (ExistFile(fullFilePath))
            {
                File.Delete(fullFilePath);
            }
        }

        public void CopyFile(string oldFilePath, string newFilePath)
        {
            CreateParentFolder(newFilePath);
            File.Copy(oldFilePath, newFilePath, true);
        }

        public void MoveFile(string sourceFileName, string destFileName)
        {
            CreateParentFolder(destFileName);
            // The overwrite flag replaces an existing file at destFileName.
            File.Move(sourceFileName, destFileName, true);
        }

        /// <summary>
        /// Nested calls always pass true, so once subfolders are included the whole tree is copied;
        /// existing files at every level are overwritten.
        /// </summary>
        public void CopyDirectory(string sourceDirName, string destDirName, bool copySubDirs = true)
        {
            Directory.CreateDirectory(destDirName);
            foreach (string file in Directory.GetFiles(sourceDirName))
            {
                File.Copy(file, Path.Combine(destDirName, Path.GetFileName(file)), true);
            }
            if (!copySubDirs)
            { return; }
            foreach (string dir in Directory.GetDirectories(sourceDirName))
            {
                CopyDirectory(dir, Path.Combine(destDirName, Path.GetFileName(dir)), true);
            }
        }

        public bool ExistFile(string fullFilePath, bool checkSize = false)
        {
            if (string.IsNullOrEmpty(fullFilePath) || !File.Exists(fullFilePath))
            {
                return false;
            }
            // An empty file fails the size check, so an interrupted zero-length write looks like
            // no file.
            return !checkSize || new FileInfo(fullFilePath).Length > 0;
        }

        public int GetFileSize(string filePath)
        {
            // Length is a long, and it is capped before the cast: a 3 GB file gives 2147483647
            // instead of a negative number. A missing file gives 0.
            return ExistFile(filePath) ? (int)Math.Min(new FileInfo(filePath).Length, int.MaxValue) : 0;
        }

        private static void CreateParentFolder(string fullFilePath)
        {
            // GetFullPath resolves a bare file name against the current directory, so the folder
            // is never empty, which CreateDirectory would reject.
            string folder = Path.GetDirectoryName(Path.GetFullPath(fullFilePath));
            Directory.CreateDirectory(folder);
        }
    }
}
