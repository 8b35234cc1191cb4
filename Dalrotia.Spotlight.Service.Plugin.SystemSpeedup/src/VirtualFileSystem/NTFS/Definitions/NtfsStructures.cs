using System.Runtime.InteropServices;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.VirtualFileSystem.NTFS.Definitions
{
    /// <summary>
    /// Attribute type codes of an NTFS file record.
    /// </summary>
    public enum RecordAttributeType : uint
    {
        StandardInformation = 0x10,
        AttributeList = 0x20,
        FileName = 0x30,
        ObjectId = 0x40,
        SecurityDescriptor = 0x50,
        VolumeName = 0x60,
        VolumeInformation = 0x70,
        Data = 0x80,
        IndexRoot = 0x90,
        IndexAllocation = 0xA0,
        Bitmap = 0xB0,
        ReparsePoint = 0xC0,
        EAInformation = 0xD0,
        EA = 0xE0,
        LoggedUtilityStream = 0x100,
        End = 0xFFFFFFFF
    }

    /// <summary>
    /// A 48-bit file record number and the 16-bit sequence number of its reuse.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct FileReference
    {
        public uint FileRecordNumberLowPart;
        public ushort FileRecordNumberHighPart;
        public ushort SequenceNumber;

        public ulong FileRecordNumber => FileRecordNumberLowPart | ((ulong)FileRecordNumberHighPart << 32);
    }

    /// <summary>
    /// Header of a file record ("FILE"), as it lies at the start of each MFT entry.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct FileRecordHeader
    {
        public uint Magic;
        public ushort UpdateSequenceOffset;
        public ushort UpdateSequenceCount;
        public ulong LogFileSequenceNumber;
        public ushort SequenceNumber;
        public ushort LinkCount;
        public ushort AttributeOffset;
        /// <summary>
        /// 1: in use, 2: a directory.
        /// </summary>
        public ushort Flags;
        public uint BytesInUse;
        public uint BytesAllocated;
        public FileReference BaseFileReference;
        public ushort NextAttributeNumber;
        public ushort Padding;
        public uint MftRecordNumber;
    }

    /// <summary>
    /// The part every attribute of a file record starts with.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RecordAttributeHeader
    {
        public RecordAttributeType AttributeType;
        public uint Length;
        public byte NonResident;
        public byte NameLength;
        public ushort NameOffset;
        public ushort Flags;
        public ushort AttributeNumber;
    }

    /// <summary>
    /// An attribute whose value lies inside the file record.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ResidentAttributeHeader
    {
        public RecordAttributeHeader Attribute;
        public uint ValueLength;
        public ushort ValueOffset;
        public byte IndexedFlag;
        public byte Padding;
    }

    /// <summary>
    /// An attribute whose value lies in clusters of the volume, described by data runs.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct NonResidentAttributeHeader
    {
        public RecordAttributeHeader Attribute;
        public ulong LowVcn;
        public ulong HighVcn;
        public ushort RunArrayOffset;
        public byte CompressionUnit;
        public byte Padding1;
        public uint Padding2;
        public ulong AllocatedSize;
        public ulong RealSize;
        public ulong InitializedSize;
    }

    /// <summary>
    /// One entry of an attribute list: which record holds which attribute of the file.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct AttributeListItemHeader
    {
        public RecordAttributeType AttributeType;
        public ushort Length;
        public byte NameLength;
        public byte NameOffset;
        public ulong LowVcn;
        public FileReference FileReferenceNumber;
        public ushort Instance;
    }

    /// <summary>
    /// Value of the standard information attribute (times as FILETIME, then the attributes).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct StandardInformation
    {
        public long CreationTime;
        public long ModificationTime;
        public long MftModificationTime;
        public long AccessTime;
        public uint FileAttributes;
    }

    /// <summary>
    /// Value of a file name attribute; the UTF-16 name follows it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct FileNameAttribute
    {
        public FileReference ParentDirectory;
        public long CreationTime;
        public long ModificationTime;
        public long MftModificationTime;
        public long AccessTime;
        public ulong AllocatedSize;
        public ulong DataSize;
        public uint FileAttributes;
        public uint Reserved;
        public byte NameLength;
        /// <summary>
        /// 0: POSIX, 1: Win32, 2: DOS (8.3), 3: Win32 and DOS.
        /// </summary>
        public byte NameType;
    }

    /// <summary>
    /// A run of clusters holding part of a non-resident attribute; a sparse run has no LCN (-1).
    /// </summary>
    public struct Fragment
    {
        public long LCN { get; set; }
        public ulong ClusterCount { get; set; }
        public ulong RealSize { get; set; }
    }

    /// <summary>
    /// A data run as decoded from the run list.
    /// </summary>
    public struct DataRun
    {
        public long StartLCN { get; set; }
        public ulong Length { get; set; }
    }

    /// <summary>
    /// One name of a file and the record of the folder it stands in.
    /// </summary>
    public struct FileEntry
    {
        public ulong ParentRecord { get; set; }
        public string Name { get; set; }
    }
}
