using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Utils.Icons;

namespace Dalrotia.Spotlight.Common.Utils
{
    public static class FileUtils
    {
        public static DirectoryInfo CreateDirectory(string path)
        {
            return Directory.CreateDirectory(path);
        }

        /// <summary>
        /// Whether the file exists, with environment variables such as %ProgramFiles% expanded first
        /// unless told otherwise.
        /// </summary>
        public static bool FileExistsEnv(string path, bool expandEnvironmentVariables = true)
        {
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }

            return File.Exists(expandEnvironmentVariables ? Environment.ExpandEnvironmentVariables(path) : path);
        }

        /// <summary>
        /// Also finds the file when the text goes on after the path, as in an unquoted command
        /// line: "C:\Program Files\App\app.exe -x" tries the text up to each space, longest first.
        /// </summary>
        public static bool BruteForceFileExist(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }

            var candidate = Environment.ExpandEnvironmentVariables(path).Trim().Trim('"');
            if (File.Exists(candidate))
            {
                return true;
            }

            for (var end = candidate.LastIndexOf(' '); end > 0; end = candidate.LastIndexOf(' ', end - 1))
            {
                if (File.Exists(candidate.Substring(0, end).Trim('"')))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// A path below the 32-bit Program Files folder, rewritten to the 64-bit one (where a
        /// 32-bit process does not see it under its own name).
        /// </summary>
        public static string Adjust64Path(string path)
        {
            var programFilesX86 = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
            var programFiles64 = Environment.GetEnvironmentVariable("ProgramW6432");
            if (string.IsNullOrEmpty(path) || string.IsNullOrEmpty(programFilesX86) || string.IsNullOrEmpty(programFiles64)
                || !path.StartsWith(programFilesX86, StringComparison.OrdinalIgnoreCase))
            {
                return path;
            }

            return programFiles64 + path.Substring(programFilesX86.Length);
        }

        /// <summary>
        /// Reads the lines while other processes may still have the file open for writing.
        /// </summary>
        public static IEnumerable<string> ReadAllLinesNoLock(string path, Encoding encoding)
        {
            var lines = new List<string>();
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
            using (var reader = new StreamReader(stream, encoding))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    lines.Add(line);
                }
            }

            return lines;
        }
            private static readonly Dictionary<KnownFileType, string[]> FileTypeExtensions = new Dictionary<KnownFileType, string[]>
        {
            [KnownFileType.Graphic] = new[] { ".bmp", ".gif", ".jpg", ".jpeg", ".png", ".tif", ".tiff", ".ico", ".svg", ".webp", ".heic", ".raw", ".psd" },
            [KnownFileType.Audio] = new[] { ".mp3", ".wav", ".wma", ".aac", ".flac", ".ogg", ".m4a", ".mid", ".midi", ".aiff" },
            [KnownFileType.Document] = new[] { ".txt", ".rtf", ".doc", ".docx", ".xls", ".xlsx", ".ppt", ".pptx", ".pdf", ".odt", ".ods", ".odp", ".csv", ".xml", ".epub" },
            [KnownFileType.Video] = new[] { ".avi", ".mp4", ".mkv", ".mov", ".wmv", ".flv", ".mpg", ".mpeg", ".m4v", ".webm", ".3gp" },
            [KnownFileType.Archive] = new[] { ".zip", ".rar", ".7z", ".tar", ".gz", ".bz2", ".xz", ".cab", ".iso" },
            [KnownFileType.Web] = new[] { ".htm", ".html", ".css", ".js", ".php", ".asp", ".aspx", ".url", ".mht" },
            [KnownFileType.Executable] = new[] { ".exe", ".dll", ".msi", ".com", ".bat", ".cmd", ".scr", ".sys" },
        };

        /// <summary>
        /// The kind of file by its extension; Other when the extension is none of the known ones,
        /// or when types are given and the kind is not among them.
        /// </summary>
        public static KnownFileType GetFileType(string fileName, IEnumerable<KnownFileType> types = null)
        {
            var extension = Path.GetExtension(fileName ?? string.Empty);
            foreach (var pair in FileTypeExtensions)
            {
                if ((types == null || types.Contains(pair.Key)) && pair.Value.Contains(extension, StringComparer.OrdinalIgnoreCase))
                {
                    return pair.Key;
                }
            }

            return KnownFileType.Other;
        }

        /// <summary>
        /// The program of a command line: the text in quotes when it starts with a quote, else the
        /// longest part up to a space that names an existing file, else the part up to the first
        /// space. For example "C:\Program Files\App\app.exe" -x gives C:\Program Files\App\app.exe.
        /// </summary>
        public static string GetCmdTarget(string commandLine)
        {
            return SplitCommandLine(commandLine).Target;
        }

        /// <summary>
        /// What follows the program in a command line, trimmed; empty when there is nothing.
        /// </summary>
        public static string GetCmdArguments(string commandLine)
        {
            return SplitCommandLine(commandLine).Arguments;
        }

        /// <summary>
        /// The command line of a program and its arguments; the program is quoted when it holds a
        /// space.
        /// </summary>
        public static string CombineTargetAndArgs(string target, string arguments)
        {
            target = (target ?? string.Empty).Trim().Trim('"');
            if (target.Contains(" "))
            {
                target = "\"" + target + "\"";
            }

            return string.IsNullOrWhiteSpace(arguments) ? target : target + " " + arguments.Trim();
        }

        private static (string Target, string Arguments) SplitCommandLine(string commandLine)
        {
            var text = (commandLine ?? string.Empty).Trim();
            if (text.Length == 0)
            {
                return (string.Empty, string.Empty);
            }

            if (text[0] == '"')
            {
                var closing = text.IndexOf('"', 1);
                return closing < 0
                    ? (text.Substring(1), string.Empty)
                    : (text.Substring(1, closing - 1), text.Substring(closing + 1).Trim());
            }

            for (var end = text.LastIndexOf(' '); end > 0; end = text.LastIndexOf(' ', end - 1))
            {
                if (FileExistsEnv(text.Substring(0, end)))
                {
                    return (text.Substring(0, end), text.Substring(end + 1).Trim());
                }
            }

            var space = text.IndexOf(' ');
            return space < 0 ? (text, string.Empty) : (text.Substring(0, space), text.Substring(space + 1).Trim());
        }

        /// <summary>
        /// The last part of a path (after the last backslash or slash); unlike Path.GetFileName it
        /// takes any text.
        /// </summary>
        public static string GetFileName(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return string.Empty;
            }

            return path.Substring(path.LastIndexOfAny(new[] { '\\', '/' }) + 1);
        }

        /// <summary>
        /// The path up to its last backslash or slash; empty when there is none.
        /// </summary>
        public static string GetDirectoryName(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return string.Empty;
            }

            var separator = path.LastIndexOfAny(new[] { '\\', '/' });
            return separator < 0 ? string.Empty : path.Substring(0, separator);
        }

        /// <summary>
        /// The name without its extension (the text after the last dot of the last part).
        /// </summary>
        public static string CutFileExtension(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return string.Empty;
            }

            var dot = fileName.LastIndexOf('.');
            return dot <= fileName.LastIndexOfAny(new[] { '\\', '/' }) ? fileName : fileName.Substring(0, dot);
        }

        /// <summary>
        /// A program given by name alone (notepad.exe, or notepad) as the full path where the
        /// system finds it: the system folder, the Windows folder, then the folders of PATH. Any
        /// other path is returned as it is.
        /// </summary>
        public static string GetFullFileName(string fileName)
        {
            if (string.IsNullOrWhiteSpace(fileName) || fileName.IndexOfAny(new[] { '\\', '/' }) >= 0 || Path.IsPathRooted(fileName))
            {
                return fileName;
            }

            var names = Path.HasExtension(fileName) ? new[] { fileName } : new[] { fileName, fileName + ".exe" };
            var folders = new[] { Environment.SystemDirectory, Environment.GetFolderPath(Environment.SpecialFolder.Windows) }
                .Concat((Environment.GetEnvironmentVariable("PATH") ?? string.Empty).Split(Path.PathSeparator))
                .Where(folder => !string.IsNullOrWhiteSpace(folder));

            foreach (var folder in folders)
            {
                foreach (var name in names)
                {
                    var candidate = Path.Combine(Environment.ExpandEnvironmentVariables(folder.Trim('"')), name);
                    if (File.Exists(candidate))
                    {
                        return candidate;
                    }
                }
            }

            return fileName;
        }

        /// <summary>
        /// The long form of a short (8.3) path, as Windows gives it; the path as it is when that
        /// fails.
        /// </summary>
        public static string GetLongPathName(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return path;
            }

            var buffer = new StringBuilder(1024);
            var length = NativeMethods.GetLongPathName(path, buffer, buffer.Capacity);
            if (length > buffer.Capacity)
            {
                buffer = new StringBuilder((int)length);
                length = NativeMethods.GetLongPathName(path, buffer, buffer.Capacity);
            }

            return length == 0 ? path : buffer.ToString();
        }

        /// <summary>
        /// The icon of a file (an icon file, a program or a library, with an optional ",index"
        /// after it) as a base64 PNG; empty when it has none.
        /// </summary>
        public static string GetFileIcon(string iconFile)
        {
            if (string.IsNullOrWhiteSpace(iconFile))
            {
                return string.Empty;
            }

            var path = iconFile.Trim().Trim('"');
            uint index = 0;
            var comma = path.LastIndexOf(',');
            if (comma > 0 && int.TryParse(path.Substring(comma + 1), out var parsedIndex))
            {
                path = path.Substring(0, comma).Trim('"');
                index = (uint)Math.Max(parsedIndex, 0);
            }

            path = Environment.ExpandEnvironmentVariables(path);
            if (!File.Exists(path))
            {
                return string.Empty;
            }

            var png = FileIcon.GetPng(path, index, 32);
            return png == null ? string.Empty : Convert.ToBase64String(png);
        }

        private static class NativeMethods
        {
            [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
            internal static extern uint GetLongPathName(string shortPath, StringBuilder longPath, int bufferLength);
        }
    }
}
