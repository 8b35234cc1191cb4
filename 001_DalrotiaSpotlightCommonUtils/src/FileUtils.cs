using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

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
    }
}
