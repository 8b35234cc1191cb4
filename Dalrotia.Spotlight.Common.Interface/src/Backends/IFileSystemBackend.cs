/*
 * Gathers file and directory operations behind one interface, together with the FileOptions flags
 * that adjust them. Most operations come in pairs, a short overload and one that also takes
 * FileOptions, and most mutating calls return a bool. FileOptions is a [Flags] enum of powers of
 * two, so callers combine members with bitwise OR, for example ResetReadOnly | Overwrite gives 17.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace Dalrotia.Spotlight.Common.Interface.Backends
{
    /// <summary>
    /// Each real member owns one bit, so Ignore | SystemFile is 40, and None (0) sets no bit at
    /// all.
    /// </summary>
    [Flags]
    public enum FileOptions
    {
        None = 0,
        ResetReadOnly = 1,
        SkipRedirected = 2,
        OverrideFileProtection = 4,
        Ignore = 8,
        Overwrite = 16,
        SystemFile = 32,

        /// <summary>
        /// Force and ForceAttributes are aliases with value 1, identical to ResetReadOnly; a test
        /// for either one also matches ResetReadOnly.
        /// </summary>
        Force = ResetReadOnly,
        ForceAttributes = ResetReadOnly
    }

    public interface IFileSystemBackend
    {
        FileStream OpenWrite(string path, FileOptions options);

        bool WriteAllText(string path, string contents);

        bool WriteAllText(string path, string contents, FileOptions options);

        bool WriteAllText(string path, string contents, Encoding encoding, FileOptions options);

        bool WriteAllBytes(string path, byte[] bytes, FileOptions options);

        string ReadAllText(string path);

        string ReadAllText(string path, FileOptions options);

        IEnumerable<string> ReadLines(string path);

        IEnumerable<string> ReadLines(string path, FileOptions options);

        string[] ReadAllLines(string path);

        string[] ReadAllLines(string path, FileOptions options);

        bool FileExists(string path);

        bool CreateFile(string path);

        bool CreateFile(string path, FileOptions options);

        bool DeleteFile(string path);

        bool DeleteFile(string path, FileOptions options);

        bool ScheduleDeleteAfterReboot(string path);

        /// <summary>
        /// The short overloads differ: CopyFile passes overwrite as true by default, while MoveFile
        /// below defaults it to false.
        /// </summary>
        bool CopyFile(string sourceFileName, string destFileName, bool overwrite = true);

        bool CopyFile(string sourceFileName, string destFileName, bool overwrite, FileOptions options);

        bool MoveFile(string sourceFileName, string destFileName, bool overwrite = false);

        bool MoveFile(string sourceFileName, string destFileName, bool overwrite, FileOptions options);

        bool DirectoryExists(string directoryName);

        bool IsDirectoryEmpty(string directoryName);

        bool CreateDirectory(string directoryName);

        string CreateTemporaryDirectory();

        string GetTemporaryFilePath(string fileName);

        bool DeleteDirectory(string path);

        bool DeleteDirectory(string path, FileOptions options);

        /// <summary>
        /// searchOption is System.IO.SearchOption, so AllDirectories versus TopDirectoryOnly
        /// decides whether subfolders are included.
        /// </summary>
        IFileInfo[] GetFiles(string directoryName, string searchPattern, SearchOption searchOption);

        IFileInfo[] GetFiles(string directoryName, string searchPattern, SearchOption searchOption, FileOptions options);

        List<IDirectoryInfo> GetDirectories(string directoryName, string searchPattern);

        void CopyDirectory(string sourceDir, string destinationDir, bool recursive, bool overwrite, FileOptions options);

        long GetFileSize(string fileName);

        long GetFileSize(string fileName, FileOptions options);

        bool SetFileSize(string fileName, long size);

        bool SetFileSize(string fileName, long size, FileOptions options);

        /// <summary>
        /// Attributes come back as a raw int, not as the FileAttributes enum.
        /// </summary>
        int GetDirectoryAttributes(string path);

        int GetFileAttributes(string path);

        int GetFileAttributes(string path, FileOptions options);

        string GetParentFolder(string path);

        bool FileExistsEnv(string path, bool checkRedir);

        string GetFilePublisher(string fileName);

        string GetFilePublisher(string fileName, FileOptions options);

        FileVersionInfo GetVersionInfo(string fileName);

        FileVersionInfo GetVersionInfo(string fileName, FileOptions options);

        long GetDiskAvailableFreeSpace(string pathRoot);

        IFileInfo GetFileInfo(string path);

        IFileInfo GetFileInfo(string path, FileOptions options);

        IDirectoryInfo GetDirectoryInfo(string path);
    }
}
