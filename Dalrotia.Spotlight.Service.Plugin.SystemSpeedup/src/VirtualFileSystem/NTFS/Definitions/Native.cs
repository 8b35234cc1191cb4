using System;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.VirtualFileSystem.NTFS.Definitions
{
    /// <summary>
    ///     Provides access to the native Win32 functions
    /// </summary>
    public class Native
    {
        /// <summary>
        /// Mirrors the Win32 OVERLAPPED layout, so field order and sizes must not change. The first
        /// two fields are reserved for the system and the offset is split into two 32-bit halves.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct NativeOverlapped
        {
            public IntPtr privateLow;
            public IntPtr privateHigh;
            public uint Offset;
            public uint OffsetHigh;
            public IntPtr EventHandle;

            /// <summary>
            /// Splits a 64-bit byte offset into halves. For example, 0x1_0000_0200 gives Offset
            /// 0x200 and OffsetHigh 1.
            /// </summary>
            public NativeOverlapped(ulong offset)
            {
                Offset = (uint) (offset & 0xFFFFFFFF);
                OffsetHigh = (uint) (offset >> 32);

                // A zero event handle means no event is signalled when an overlapped operation
                // completes.
                EventHandle = IntPtr.Zero;
                privateLow = IntPtr.Zero;
                privateHigh = IntPtr.Zero;
            }

            /// <summary>
            /// Rebuilds the 64-bit offset. The high half is widened before shifting so its bits are
            /// not lost.
            /// </summary>
            public ulong Offset64 => Offset + ((ulong) OffsetHigh << 32);
        }

        /// <summary>
        /// Values match the Win32 GENERIC_* access rights shifted down, so they are only meaningful
        /// for this CreateFile import. ReadWrite is Read | Write.
        /// </summary>
        [Serializable]
        [Flags]
        public enum FileAccess
        {
            Read = 1,
            ReadWrite = 3,
            Write = 2
        }

        /// <summary>
        /// Values match the Win32 creation dispositions passed to CreateFile. Append has no Win32
        /// counterpart.
        /// </summary>
        [Serializable]
        public enum FileMode
        {
            Append = 6,
            Create = 2,
            CreateNew = 1,
            Open = 3,
            OpenOrCreate = 4,
            Truncate = 5
        }

        /// <summary>
        /// Flags combine as in Win32 FILE_SHARE_*. All is Read | Write | Delete.
        /// </summary>
        [Serializable]
        [Flags]
        public enum FileShare
        {
            None = 0,
            Read = 1,
            Write = 2,
            Delete = 4,
            All = 7
        }

        /// <summary>
        /// Same layout as the Win32 LARGE_INTEGER: unsigned low half first, signed high half
        /// second.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct LARGE_INTEGER
        {
            public uint LowPart;
            public int HighPart;
        }

        /// <summary>
        ///     The ReadFile function reads data from a file, starting at the position
        ///     indicated by the file pointer. After the read operation has been completed,
        ///     the file pointer is adjusted by the number of bytes actually read, unless the
        ///     file handle is created with the overlapped attribute. If the file handle is
        ///     created for overlapped input and output (I/O), the application must adjust
        ///     the position of the file pointer after the read is finished.
        /// </summary>
        [DllImport(
            "kernel32",
            SetLastError = true,
            CharSet = CharSet.Unicode,
            EntryPoint = "ReadFile")]
        public static extern bool ReadFile(
            SafeFileHandle hFile,                // handle to file
            IntPtr lpBuffer,                // data buffer
            uint nNumberOfBytesToRead,       // number of bytes to read
            out uint lpNumberOfBytesRead,    // number of bytes read
            IntPtr lpOverlapped              // overlapped buffer
            );

        /// <summary>
        ///     Changes the byte offset of the file pointer in an unbuffered or overlapped
        ///     file stream. The user specifies the pointer's location as an offset relative
        ///     to the beginning, end, or current location in the file.
        /// </summary>
        [DllImport("kernel32.dll",
            SetLastError = true,
            CharSet = CharSet.Unicode,
            EntryPoint = "SetFilePointerEx")]
        public static extern bool SetFilePointerEx(
            SafeFileHandle hFile,               // An open handle to the unbuffered or overlapped input file.
            long liDistanceToMove,              // Number of bytes to move the file pointer.
            out ulong lpNewFilePointer,          // Receives the new file pointer value.
            uint dwMoveMethod                    // Starting point for the file pointer move.
            );

        /// <summary>
        ///     Retrieves a volume GUID path for a volume mount point that is in the
        ///     specified volume.
        /// </summary>
        /// <param name="volumeName">
        ///     Pointer to a string that contains the path of a volume mount point
        ///     for the input volume. It may be a simple drive letter path, such
        ///     as "D:\", or it may be a mounted folder path, such as "C:\MountX\".
        ///     If passing a string that refers to the root of the current volume,
        ///     the string is limited to MAX_PATH characters. If passing a string with
        ///     any other value, the length of the string is limited to 50 characters.
        /// </param>
        /// <param name="uniqueVolumeName">
        ///     The unique volume name of the form "\\?\Volume{GUID}\"
        /// </param>
        /// <param name="uniqueNameBufferCapacity">
        ///     The size of the buffer at <paramref name="uniqueVolumeName"/> to receive the
        ///     volume GUID path.
        /// </param>
        [DllImport("kernel32",
            SetLastError = true,
            CharSet = CharSet.Unicode,
            BestFitMapping = false,
            EntryPoint = "GetVolumeNameForVolumeMountPoint")]
        public static extern bool GetVolumeNameForVolumeMountPoint(string volumeName,
            System.Text.StringBuilder uniqueVolumeName,
            int uniqueNameBufferCapacity
        );

        /// <summary>
        /// Returns a SafeFileHandle, so an invalid handle must be checked with IsInvalid rather
        /// than against null. Marshal.GetLastWin32Error gives the cause.
        /// </summary>
        [DllImport("kernel32",
            SetLastError = true,
            CharSet = CharSet.Unicode,
            BestFitMapping = false,
            EntryPoint = "CreateFile")]
        public static extern SafeFileHandle CreateFile(string lpFileName, FileAccess fileAccess,
            FileShare fileShare,
            IntPtr lpSecurityAttributes, FileMode fileMode, int dwFlagsAndAttributes, IntPtr hTemplateFile);

        /// <summary>
        ///     The DeviceIoControl function sends a control code directly to a specified
        ///     device driver, causing the corresponding device to perform the corresponding
        ///     operation.
        /// </summary>
        [DllImport(
            "Kernel32.dll",
            SetLastError = true,
            CharSet = CharSet.Unicode,
            EntryPoint = "DeviceIoControl")]
        public static extern int DeviceIoControl(
            SafeFileHandle device,
            uint controlCode,
            IntPtr inBuffer,
            uint inBufferSize,
            IntPtr outBuffer,
            uint outBufferSize,
            ref uint bytesReturned,
            IntPtr overlapped
            );


        /// <summary>
        /// Uses the C runtime copy directly. The count is in bytes and the caller must keep both
        /// buffers valid for that length.
        /// </summary>
        [DllImport("msvcrt.dll",
            CallingConvention = CallingConvention.Cdecl,
            SetLastError = true,
            CharSet = CharSet.Unicode,
            EntryPoint = "memcpy")]
        public static extern unsafe IntPtr memcpy(IntPtr dest, void* src, int count);

        /// <summary>
        /// Fills byteCount bytes with the low byte of c. The caller owns the memory behind dest.
        /// </summary>
        [DllImport("msvcrt.dll",
            CallingConvention = CallingConvention.Cdecl,
            SetLastError = true,
            CharSet = CharSet.Unicode,
            EntryPoint = "memset")]
        public static extern unsafe IntPtr memset(void* dest, int c, int byteCount);
    }
}
