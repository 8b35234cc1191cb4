using System;
using System.IO;
using System.Runtime.InteropServices;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.VirtualFileSystem.NTFS.Definitions;
using Microsoft.Win32.SafeHandles;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.VirtualFileSystem.NTFS
{
    /// <summary>
    /// Raw reads from an NTFS volume.
    /// </summary>
    internal static class DiskHelper
    {
        private const uint FsctlGetNtfsVolumeData = 0x00090064;
        private const uint FsctlGetNtfsFileRecord = 0x00090068;
        private const uint FileBegin = 0;

        /// <summary>
        /// Opens the volume of a drive (\\.\C:) for reading its sectors.
        /// </summary>
        public static SafeFileHandle OpenVolume(DriveInfo drive)
        {
            var volume = @"\\.\" + drive.Name.TrimEnd('\\');
            var handle = Native.CreateFile(volume, Native.FileAccess.Read, Native.FileShare.Read | Native.FileShare.Write,
                IntPtr.Zero, Native.FileMode.Open, 0, IntPtr.Zero);
            if (handle.IsInvalid)
            {
                throw new IOException($"Cannot open volume {volume}", Marshal.GetLastWin32Error());
            }

            return handle;
        }

        /// <summary>
        /// The volume's NTFS_VOLUME_DATA_BUFFER as the file system reports it.
        /// </summary>
        public static NtfsVolumeData GetVolumeData(SafeFileHandle volume)
        {
            var size = Marshal.SizeOf<NtfsVolumeData>();
            var buffer = Marshal.AllocHGlobal(size);
            try
            {
                uint returned = 0;
                if (Native.DeviceIoControl(volume, FsctlGetNtfsVolumeData, IntPtr.Zero, 0, buffer, (uint)size, ref returned, IntPtr.Zero) == 0)
                {
                    throw new IOException("FSCTL_GET_NTFS_VOLUME_DATA failed", Marshal.GetLastWin32Error());
                }

                return Marshal.PtrToStructure<NtfsVolumeData>(buffer);
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }

        /// <summary>
        /// Reads length bytes at a byte offset of the volume; returns how many were read.
        /// </summary>
        public static uint DiskReadAt(IDiskInfo disk, IntPtr buffer, uint length, ulong offset)
        {
            if (!Native.SetFilePointerEx(disk.Handle, (long)offset, out _, FileBegin))
            {
                return 0;
            }

            return Native.ReadFile(disk.Handle, buffer, length, out var read, IntPtr.Zero) ? read : 0;
        }

        /// <summary>
        /// Reads one file record through the file system (FSCTL_GET_NTFS_FILE_RECORD), which hands
        /// it back with its sector endings already restored. False when the volume returns another
        /// record (the one asked for is not in use) or none.
        /// </summary>
        public static unsafe bool DiskReadSingleFileRecord(IDiskInfo disk, FileReference reference, IntPtr buffer)
        {
            const int headerSize = 12; // FileReferenceNumber (8) and FileRecordLength (4)
            var outputSize = (int)disk.BytesPerFileRecord + headerSize;
            var input = Marshal.AllocHGlobal(sizeof(long));
            var output = Marshal.AllocHGlobal(outputSize);
            try
            {
                Marshal.WriteInt64(input, (long)reference.FileRecordNumber);
                uint returned = 0;
                if (Native.DeviceIoControl(disk.Handle, FsctlGetNtfsFileRecord, input, sizeof(long), output, (uint)outputSize, ref returned, IntPtr.Zero) == 0)
                {
                    return false;
                }

                var returnedRecord = (ulong)Marshal.ReadInt64(output) & 0x0000FFFFFFFFFFFF;
                var recordLength = (uint)Marshal.ReadInt32(output, 8);
                if (returnedRecord != reference.FileRecordNumber || recordLength > disk.BytesPerFileRecord)
                {
                    return false;
                }

                Native.memcpy(buffer, (output + headerSize).ToPointer(), (int)recordLength);
                return true;
            }
            finally
            {
                Marshal.FreeHGlobal(input);
                Marshal.FreeHGlobal(output);
            }
        }
    }

    /// <summary>
    /// Mirrors NTFS_VOLUME_DATA_BUFFER.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct NtfsVolumeData
    {
        public long VolumeSerialNumber;
        public long NumberSectors;
        public long TotalClusters;
        public long FreeClusters;
        public long TotalReserved;
        public uint BytesPerSector;
        public uint BytesPerCluster;
        public uint BytesPerFileRecordSegment;
        public uint ClustersPerFileRecordSegment;
        public long MftValidDataLength;
        public long MftStartLcn;
        public long Mft2StartLcn;
        public long MftZoneStart;
        public long MftZoneEnd;
    }

    /// <summary>
    /// An opened volume with the geometry its file system reports.
    /// </summary>
    internal sealed class NtfsDiskInfo : IDiskInfo, IDisposable
    {
        public NtfsDiskInfo(DriveInfo drive)
        {
            Handle = DiskHelper.OpenVolume(drive);
            var data = DiskHelper.GetVolumeData(Handle);
            BytesPerCluster = data.BytesPerCluster;
            BytesPerFileRecord = data.BytesPerFileRecordSegment;
            MftStartLCN = (ulong)data.MftStartLcn;
            TotalClusterCount = (ulong)data.TotalClusters;
        }

        public SafeFileHandle Handle { get; }
        public uint BytesPerCluster { get; }
        public uint BytesPerFileRecord { get; }
        public ulong MftStartLCN { get; }
        public ulong TotalClusterCount { get; }

        public void Dispose()
        {
            Handle.Dispose();
        }
    }
}
