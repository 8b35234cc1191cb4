/*
 * Holds the parsing state and results shared by the base and extension MFT record parsers: the
 * current record pointer and index, its attributes, dates, size and deleted flag, data fragments
 * and file entries. Subclasses supply the checks for the base reference, the sector endings and
 * the parse result. Raw record attributes are normalized into FileAttributes, a non-resident
 * attribute's data runs become fragments, and GetNextChunk streams the attribute being read
 * through RecordAttribute.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.VirtualFileSystem.Interfaces;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.VirtualFileSystem.NTFS.Definitions;
using static System.String;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.VirtualFileSystem.NTFS
{
    internal abstract unsafe partial class MftFileRecordParserBase : IMftFileRecordTemporaryDataReader
    {
        protected List<Fragment> _dataFragments = new List<Fragment>(100);
        protected List<FileEntry> _fileEntries = new List<FileEntry>(50);

        /// <summary>
        /// Read as a little-endian uint, these bytes spell "FILE" in memory order.
        /// </summary>
        protected const UInt32 MagicNumberFile = ((uint) 'E' << 24) | ((uint) 'L' << 16) | ((uint) 'I' << 8) | 'F';
        protected const uint FileRecordEndMarker = uint.MaxValue;
        /// <summary>
        /// A high bit in the raw attributes that FixFileAttributesFlags maps onto
        /// FileAttributes.Directory.
        /// </summary>
        protected const int Directory = 0x10000000;

        private int _invalidCount = 0;
        private int _noFileCount = 0;
        private int _deletedCount = 0;
        protected int _extensionRecordCount = 0;
        private int _validCount = 0;

        protected bool _isReparsePoint = false; // https://msdn.microsoft.com/en-us/library/windows/desktop/aa365511%28v=vs.85%29.aspx
        protected IDiskInfo _disk;

        protected ulong _recordIndex;
        protected FileRecordHeader* _record;
        protected byte* _buffer;
        protected uint _recLen;

        /// <summary>
        /// These are nullable so an unset value can be told apart; IsDeleted and DataSize report
        /// false and 0 until they are set.
        /// </summary>
        protected bool? _isDeleted;
        protected ulong? _dataSize;
        protected ResidentAttributeHeader* _residentData;
        protected RecordAttributeHeader* _attributeList;
        protected RecordAttribute _readingAttribute;

        protected MftFileRecordParserBase(IDiskInfo disk)
        {
            _disk = disk;
            _readingAttribute = new RecordAttribute(disk);
        }

        protected abstract bool TestBaseFileReference();
        protected abstract bool TestAndReplaceSectorEndings();
        protected abstract bool CheckParseResult();

        private void FixFileAttributesFlags()
        {
            int attributes = (int) Attributes;

            /// Fixes problem which cusing FileInfo.Attributes return FILE_ATTRIBUTE_NORMAL for C: drive ///
            if ((_record->Flags & 2) != 0 || (attributes & Directory) != 0)
            {
                attributes |= (int) FileAttributes.Directory;
                attributes &= (int) ~Directory;
            }

            // Clear some supplemental flags in attributes
            attributes &= 0xffff; // leave only normal attributes flags

            if (_isReparsePoint)
            {
                attributes |= (int) FileAttributes.ReparsePoint; // FileAttributes.Symlink is not present in UWP
            }

            // A record left with no flags reports FileAttributes.Normal rather than 0.
            if (attributes == 0)
            {
                attributes |= (int) FileAttributes.Normal;
            }

            Attributes = (FileAttributes) attributes;
        }

        private void ReadFragments(NonResidentAttributeHeader* nonResidentData)
        {
            var runs = RecordAttribute.GetDataRuns(nonResidentData);
            var realSize = nonResidentData->RealSize;
            foreach (var run in runs)
            {
                _dataFragments.Add(new Fragment()
                {
                    LCN = run.StartLCN,
                    ClusterCount = run.Length,
                    RealSize = realSize
                });
                // Only the first fragment carries the attribute's real size; later fragments get
                // 0, so the size is not counted twice.
                realSize = 0;
            }
        }

        public FileAttributes Attributes { get; protected set; }
        public bool IsDirectory => (Attributes & FileAttributes.Directory) != 0;

        public IEnumerable<FileEntry> FileEntries => _fileEntries;

        /// <summary>
        /// A new Dates object is built from the three date properties on each read.
        /// </summary>
        public Dates Dates => new Dates
        {
            Accessed = AccessDate,
            Created = CreateDate,
            Modified = ModifyDate
        };

        public DateTime CreateDate { get; protected set; }
        public DateTime ModifyDate { get; protected set; }
        public DateTime AccessDate { get; protected set; }
        public bool IsDeleted => _isDeleted ?? false;
        public ulong DataSize => _dataSize ?? 0;

        public bool GetNextChunk(byte* buffer, ref uint bufLen)
        {
            return _readingAttribute.GetNextChunk(buffer, ref bufLen);
        }

        protected partial class MftExtensionFileRecordParser : MftFileRecordParserBase
        {
            private MftFileRecordParserBase _baseRecord;

            /// <summary>
            /// Shares the base parser's disk and keeps a reference to it so it can read its record
            /// index.
            /// </summary>
            public MftExtensionFileRecordParser(MftFileRecordParserBase baseRecord) : base(baseRecord._disk)
            {
                _baseRecord = baseRecord;
            }

            protected override bool TestBaseFileReference()
            {
                // Accepts an extension record only when the low part of its base reference equals
                // the index of the base record being parsed.
                return _record->BaseFileReference.FileRecordNumberLowPart == _baseRecord._recordIndex;
            }

            protected override bool TestAndReplaceSectorEndings()
            {
                return true;
            }
        }
    }
}
