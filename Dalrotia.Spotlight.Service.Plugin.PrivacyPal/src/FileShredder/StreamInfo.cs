/*
 * Splits a path into a file name and an optional alternate data stream name. It opens the result
 * for exclusive read-write access through CreateFileW with write-through. Any failure to open
 * surfaces as an IOException.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace Dalrotia.Spotlight.Service.Plugin.PrivacyPal.FileShredder
{
    public class StreamInfo
    {
        /// <summary>
        /// Win32 FILE_FLAG_WRITE_THROUGH: writes go to the disk instead of waiting in the system
        /// cache.
        /// </summary>
        private const uint WriteThrough = 0x80000000;

        private readonly string _streamName;
        private readonly string _fileName;

        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern SafeFileHandle CreateFileW(
            [MarshalAs(UnmanagedType.LPWStr)] string lpFileName,
            FileAccess dwDesiredAccess,
            FileShare dwShareMode,
            IntPtr lpSecurityAttributes,
            FileMode dwCreationDisposition,
            uint dwFlagsAndAttributes,
            IntPtr hTemplateFile);


        public StreamInfo(string path)
        {
            // A second colon marks a stream. C:\dir\f.txt:s gives file C:\dir\f.txt and stream s,
            // and C:\f.txt:s:$DATA gives stream s:$DATA. A path with a single colon has no stream.
            if (path.IndexOf(':') != path.LastIndexOf(':'))
            {
                var index = path.IndexOf(':', path.IndexOf(':') + 1);
                _fileName = path.Substring(0, index);
                _streamName = path.Substring(index + 1);
            }
            else
            {
                _fileName = path;
            }
        }

        public string FullName => _streamName == null ? _fileName : $"{_fileName}:{_streamName}";

        public FileStream Open()
        {
            try
            {
                // FileShare.None and FileMode.Open require the file to exist and no other handle
                // to block exclusive access. Every failure is rethrown as an IOException that
                // keeps the original as its inner exception.
                return new FileStream(CreateFileW(FullName, FileAccess.ReadWrite, FileShare.None, IntPtr.Zero,
                    FileMode.Open, WriteThrough, IntPtr.Zero), FileAccess.ReadWrite);
            }
            catch (IOException ex)
            {
                throw new IOException("File is currently in use and cannot be accessed.", ex);
            }
            catch (Exception ex)
            {
                throw new IOException("File is currently in use and cannot be accessed.", ex);
            }
        }
    }
}
