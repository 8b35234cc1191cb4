using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using DryIocAttributes;
using Serilog;
using FileOptions = Dalrotia.Spotlight.Common.Interface.Backends.FileOptions;

namespace Dalrotia.Spotlight.Backends
{
    /// <summary>
    /// File system access for the service and its plug-ins. Mutating methods log a failure and
    /// return false; reads throw like the System.IO call they wrap. ResetReadOnly clears the
    /// read-only attribute of the file first; SkipRedirected runs the call with the WOW64 file
    /// system redirection switched off.
    /// </summary>
    [ExportEx(typeof(IFileSystemBackend))]
    public class FileSystemBackend : IFileSystemBackend
    {
        private const int MoveFileDelayUntilReboot = 0x4;

        private readonly ILogger _logger = LoggerFactory.GetLogger<FileSystemBackend>();

        public FileStream OpenWrite(string path, FileOptions options)
        {
            return Run(path, options, () => File.OpenWrite(path));
        }

        public bool WriteAllText(string path, string contents)
        {
            return WriteAllText(path, contents, FileOptions.None);
        }

        public bool WriteAllText(string path, string contents, FileOptions options)
        {
            return Try(path, options, nameof(WriteAllText), () => File.WriteAllText(path, contents));
        }

        public bool WriteAllText(string path, string contents, Encoding encoding, FileOptions options)
        {
            return Try(path, options, nameof(WriteAllText), () => File.WriteAllText(path, contents, encoding));
        }

        public bool WriteAllBytes(string path, byte[] bytes, FileOptions options)
        {
            return Try(path, options, nameof(WriteAllBytes), () => File.WriteAllBytes(path, bytes));
        }

        public string ReadAllText(string path)
        {
            return ReadAllText(path, FileOptions.None);
        }

        public string ReadAllText(string path, FileOptions options)
        {
            return Run(path, options, () => File.ReadAllText(path));
        }

        public IEnumerable<string> ReadLines(string path)
        {
            return ReadLines(path, FileOptions.None);
        }

        public IEnumerable<string> ReadLines(string path, FileOptions options)
        {
            // Read at once, so the redirection is only off while the file is read.
            return Run(path, options, () => File.ReadLines(path).ToList());
        }

        public string[] ReadAllLines(string path)
        {
            return ReadAllLines(path, FileOptions.None);
        }

        public string[] ReadAllLines(string path, FileOptions options)
        {
            return Run(path, options, () => File.ReadAllLines(path));
        }

        public bool FileExists(string path)
        {
            return File.Exists(path);
        }

        public bool CreateFile(string path)
        {
            return CreateFile(path, FileOptions.None);
        }

        public bool CreateFile(string path, FileOptions options)
        {
            return Try(path, options, nameof(CreateFile), () => File.Create(path).Dispose());
        }

        public bool DeleteFile(string path)
        {
            return DeleteFile(path, FileOptions.None);
        }

        public bool DeleteFile(string path, FileOptions options)
        {
            return Try(path, options, nameof(DeleteFile), () => File.Delete(path));
        }

        public bool ScheduleDeleteAfterReboot(string path)
        {
            if (NativeMethods.MoveFileEx(path, null, MoveFileDelayUntilReboot))
            {
                return true;
            }

            _logger.Error("Failed to schedule {Path} for deletion after reboot, error {Error}", path, Marshal.GetLastWin32Error());
            return false;
        }

        public bool CopyFile(string sourceFileName, string destFileName, bool overwrite = true)
        {
            return CopyFile(sourceFileName, destFileName, overwrite, FileOptions.None);
        }

        public bool CopyFile(string sourceFileName, string destFileName, bool overwrite, FileOptions options)
        {
            return Try(destFileName, options, nameof(CopyFile), () => File.Copy(sourceFileName, destFileName, overwrite));
        }

        public bool MoveFile(string sourceFileName, string destFileName, bool overwrite = false)
        {
            return MoveFile(sourceFileName, destFileName, overwrite, FileOptions.None);
        }

        public bool MoveFile(string sourceFileName, string destFileName, bool overwrite, FileOptions options)
        {
            return Try(sourceFileName, options, nameof(MoveFile), () =>
            {
                if (overwrite && File.Exists(destFileName))
                {
                    ResetReadOnly(destFileName);
                    File.Delete(destFileName);
                }

                File.Move(sourceFileName, destFileName);
            });
        }

        public bool DirectoryExists(string directoryName)
        {
            return Directory.Exists(directoryName);
        }

        public bool IsDirectoryEmpty(string directoryName)
        {
            return !Directory.EnumerateFileSystemEntries(directoryName).Any();
        }

        public bool CreateDirectory(string directoryName)
        {
            return Try(directoryName, FileOptions.None, nameof(CreateDirectory), () => Directory.CreateDirectory(directoryName));
        }

        public string CreateTemporaryDirectory()
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
        }

        public string GetTemporaryFilePath(string fileName)
        {
            return Path.Combine(Path.GetTempPath(), fileName);
        }

        public bool DeleteDirectory(string path)
        {
            return DeleteDirectory(path, FileOptions.None);
        }

        public bool DeleteDirectory(string path, FileOptions options)
        {
            return Try(path, options, nameof(DeleteDirectory), () => Directory.Delete(path, true));
        }

        public IFileInfo[] GetFiles(string directoryName, string searchPattern, SearchOption searchOption)
        {
            return GetFiles(directoryName, searchPattern, searchOption, FileOptions.None);
        }

        public IFileInfo[] GetFiles(string directoryName, string searchPattern, SearchOption searchOption, FileOptions options)
        {
            return Run(directoryName, options, () => new DirectoryInfo(directoryName)
                                                     .GetFiles(searchPattern, searchOption)
                                                     .Select(file => (IFileInfo)new FileInfoWrapper(file))
                                                     .ToArray());
        }

        public List<IDirectoryInfo> GetDirectories(string directoryName, string searchPattern)
        {
            return new DirectoryInfo(directoryName).GetDirectories(searchPattern)
                                                   .Select(directory => (IDirectoryInfo)new DirectoryInfoWrapper(directory))
                                                   .ToList();
        }

        public void CopyDirectory(string sourceDir, string destinationDir, bool recursive, bool overwrite, FileOptions options)
        {
            Run(sourceDir, options & ~FileOptions.ResetReadOnly, () =>
            {
                Directory.CreateDirectory(destinationDir);
                foreach (var file in Directory.GetFiles(sourceDir))
                {
                    var target = Path.Combine(destinationDir, Path.GetFileName(file));
                    if (options.HasFlag(FileOptions.ResetReadOnly))
                    {
                        ResetReadOnly(target);
                    }

                    File.Copy(file, target, overwrite);
                }

                if (recursive)
                {
                    foreach (var directory in Directory.GetDirectories(sourceDir))
                    {
                        CopyDirectory(directory, Path.Combine(destinationDir, Path.GetFileName(directory)), true, overwrite, options & ~FileOptions.SkipRedirected);
                    }
                }

                return true;
            });
        }

        public long GetFileSize(string fileName)
        {
            return GetFileSize(fileName, FileOptions.None);
        }

        public long GetFileSize(string fileName, FileOptions options)
        {
            return Run(fileName, options, () => new FileInfo(fileName).Length);
        }

        public bool SetFileSize(string fileName, long size)
        {
            return SetFileSize(fileName, size, FileOptions.None);
        }

        public bool SetFileSize(string fileName, long size, FileOptions options)
        {
            return Try(fileName, options, nameof(SetFileSize), () =>
            {
                using (var stream = new FileStream(fileName, FileMode.Open, FileAccess.Write))
                {
                    stream.SetLength(size);
                }
            });
        }

        /// <summary>
        /// -1 when the directory does not exist or cannot be read.
        /// </summary>
        public int GetDirectoryAttributes(string path)
        {
            return Directory.Exists(path) ? GetAttributes(path, FileOptions.None) : -1;
        }

        public int GetFileAttributes(string path)
        {
            return GetFileAttributes(path, FileOptions.None);
        }

        /// <summary>
        /// -1 when the file does not exist or cannot be read.
        /// </summary>
        public int GetFileAttributes(string path, FileOptions options)
        {
            return File.Exists(path) ? GetAttributes(path, options) : -1;
        }

        public string GetParentFolder(string path)
        {
            return Directory.GetParent(path)?.FullName;
        }

        /// <summary>
        /// Environment variables such as %ProgramFiles% are expanded first; with checkRedir a file
        /// that only the 64-bit view of the system holds counts as well.
        /// </summary>
        public bool FileExistsEnv(string path, bool checkRedir)
        {
            if (FileUtils.FileExistsEnv(path))
            {
                return true;
            }

            return checkRedir && !string.IsNullOrEmpty(path) &&
                   Run(path, FileOptions.SkipRedirected, () => File.Exists(Environment.ExpandEnvironmentVariables(path)));
        }

        public string GetFilePublisher(string fileName)
        {
            return GetFilePublisher(fileName, FileOptions.None);
        }

        /// <summary>
        /// The common name of the certificate that signed the file; empty when the file is not
        /// signed or cannot be read.
        /// </summary>
        public string GetFilePublisher(string fileName, FileOptions options)
        {
            if (string.IsNullOrEmpty(fileName) || !File.Exists(fileName))
            {
                return string.Empty;
            }

            try
            {
                return Run(fileName, options, () =>
                {
                    using (var certificate = new X509Certificate2(X509Certificate.CreateFromSignedFile(fileName)))
                    {
                        return certificate.GetNameInfo(X509NameType.SimpleName, false) ?? string.Empty;
                    }
                });
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        public FileVersionInfo GetVersionInfo(string fileName)
        {
            return GetVersionInfo(fileName, FileOptions.None);
        }

        public FileVersionInfo GetVersionInfo(string fileName, FileOptions options)
        {
            return Run(fileName, options, () => FileVersionInfo.GetVersionInfo(fileName));
        }

        public long GetDiskAvailableFreeSpace(string pathRoot)
        {
            return new DriveInfo(pathRoot).AvailableFreeSpace;
        }

        public IFileInfo GetFileInfo(string path)
        {
            return GetFileInfo(path, FileOptions.None);
        }

        public IFileInfo GetFileInfo(string path, FileOptions options)
        {
            return Run(path, options, () =>
            {
                var fileInfo = new FileInfo(path);
                // Read now, so the wrapper holds the values seen with the requested options.
                fileInfo.Refresh();
                return new FileInfoWrapper(fileInfo);
            });
        }

        public IDirectoryInfo GetDirectoryInfo(string path)
        {
            return new DirectoryInfoWrapper(path);
        }

        private int GetAttributes(string path, FileOptions options)
        {
            try
            {
                return (int)Run(path, options, () => File.GetAttributes(path));
            }
            catch (Exception e)
            {
                _logger.Warning(e, "Cannot get attributes of {Path}", path);
                return -1;
            }
        }

        private bool Try(string path, FileOptions options, string operation, Action action)
        {
            try
            {
                Run(path, options, () =>
                {
                    action();
                    return true;
                });
                return true;
            }
            catch (Exception e)
            {
                _logger.Error(e, "{Operation} failed for {Path}", operation, path);
                return false;
            }
        }

        private static T Run<T>(string path, FileOptions options, Func<T> action)
        {
            if (options.HasFlag(FileOptions.ResetReadOnly))
            {
                ResetReadOnly(path);
            }

            if (!options.HasFlag(FileOptions.SkipRedirected))
            {
                return action();
            }

            var oldValue = IntPtr.Zero;
            var redirectionDisabled = Win32Wow64.Wow64DisableWow64FsRedirection(ref oldValue);
            try
            {
                return action();
            }
            finally
            {
                if (redirectionDisabled)
                {
                    Win32Wow64.Wow64RevertWow64FsRedirection(oldValue);
                }
            }
        }

        private static void ResetReadOnly(string path)
        {
            if (File.Exists(path))
            {
                var attributes = File.GetAttributes(path);
                if (attributes.HasFlag(FileAttributes.ReadOnly))
                {
                    File.SetAttributes(path, attributes & ~FileAttributes.ReadOnly);
                }
            }
        }

        private static class NativeMethods
        {
            [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
            public static extern bool MoveFileEx(string lpExistingFileName, string lpNewFileName, int dwFlags);
        }
    }
}
