using System;
using System.Collections.Generic;
using System.IO;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.VirtualFileSystem.NTFS.Definitions;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.VirtualFileSystem.NTFS
{
    /// <summary>
    /// Parsing of one file record: header checks, then its attributes (times and attributes,
    /// names, data size and runs, attribute list, reparse point).
    /// </summary>
    internal abstract unsafe partial class MftFileRecordParserBase
    {
        private const byte DosNameType = 2;
        private const ushort InUseFlag = 1;

        /// <summary>
        /// The record whose data the parsed attributes belong to: this one, or for an extension
        /// record the base record it extends.
        /// </summary>
        protected virtual MftFileRecordParserBase Target => this;

        /// <summary>
        /// Parses the record in buffer. False when it is no file record, fails its checks, is not
        /// in use or (for a base record) has no name.
        /// </summary>
        public bool InitNext(byte* buffer, uint recLen, ulong recordIndex)
        {
            _buffer = buffer;
            _recLen = recLen;
            _recordIndex = recordIndex;
            _record = (FileRecordHeader*)buffer;
            _isDeleted = null;
            _residentData = null;
            _attributeList = null;
            _isReparsePoint = false;
            if (Target == this)
            {
                _dataSize = null;
                _dataFragments.Clear();
                _fileEntries.Clear();
                Attributes = 0;
            }

            if (_record->Magic != MagicNumberFile)
            {
                _noFileCount++;
                return false;
            }

            if (_record->AttributeOffset >= recLen || !TestAndReplaceSectorEndings())
            {
                _invalidCount++;
                return false;
            }

            if (!TestBaseFileReference())
            {
                return false;
            }

            _isDeleted = (_record->Flags & InUseFlag) == 0;
            if (IsDeleted)
            {
                _deletedCount++;
                return false;
            }

            ReadAttributes();

            if (!CheckParseResult())
            {
                _invalidCount++;
                return false;
            }

            if (Target == this)
            {
                FixFileAttributesFlags();
                _validCount++;
            }

            return true;
        }

        /// <summary>
        /// Prepares GetNextChunk to read the value of the record's attribute of that type (the
        /// unnamed data stream for Data).
        /// </summary>
        public void StartReadingChunks(RecordAttributeType type)
        {
            if (type != RecordAttributeType.Data)
            {
                throw new NotSupportedException($"Reading {type} attributes is not supported");
            }

            if (_residentData != null)
            {
                _readingAttribute.Start((byte*)_residentData + _residentData->ValueOffset, _residentData->ValueLength);
            }
            else
            {
                _readingAttribute.Start(_dataFragments);
            }
        }

        /// <summary>
        /// The attribute list entries that point to other records, one per record.
        /// </summary>
        protected Dictionary<ulong, IntPtr> GetRemoteAttributes()
        {
            var remote = new Dictionary<ulong, IntPtr>();
            if (_attributeList == null)
            {
                return remote;
            }

            byte* value;
            uint length;
            if (_attributeList->NonResident == 0)
            {
                var resident = (ResidentAttributeHeader*)_attributeList;
                value = (byte*)resident + resident->ValueOffset;
                length = resident->ValueLength;
            }
            else
            {
                // A list too long for the record is itself stored outside; its entries are not
                // followed.
                return remote;
            }

            for (uint offset = 0; offset + sizeof(AttributeListItemHeader) <= length;)
            {
                var entry = (AttributeListItemHeader*)(value + offset);
                if (entry->Length == 0)
                {
                    break;
                }

                var record = entry->FileReferenceNumber.FileRecordNumber;
                if (record != _recordIndex && !remote.ContainsKey(record) &&
                    (entry->AttributeType == RecordAttributeType.Data || entry->AttributeType == RecordAttributeType.FileName))
                {
                    remote.Add(record, (IntPtr)entry);
                }

                offset += entry->Length;
            }

            return remote;
        }

        private void ReadAttributes()
        {
            var end = _buffer + Math.Min(_record->BytesInUse, _recLen);
            var attribute = (RecordAttributeHeader*)(_buffer + _record->AttributeOffset);
            while ((byte*)attribute + sizeof(RecordAttributeHeader) <= end &&
                   attribute->AttributeType != RecordAttributeType.End &&
                   attribute->Length > 0 &&
                   (byte*)attribute + attribute->Length <= end)
            {
                switch (attribute->AttributeType)
                {
                    case RecordAttributeType.StandardInformation:
                        ReadStandardInformation(attribute);
                        break;
                    case RecordAttributeType.FileName:
                        ReadFileName(attribute);
                        break;
                    case RecordAttributeType.Data:
                        ReadData(attribute);
                        break;
                    case RecordAttributeType.AttributeList:
                        _attributeList = attribute;
                        break;
                    case RecordAttributeType.ReparsePoint:
                        Target._isReparsePoint = true;
                        break;
                }

                attribute = (RecordAttributeHeader*)((byte*)attribute + attribute->Length);
            }
        }

        private void ReadStandardInformation(RecordAttributeHeader* attribute)
        {
            if (attribute->NonResident != 0)
            {
                return;
            }

            var resident = (ResidentAttributeHeader*)attribute;
            var info = (StandardInformation*)((byte*)resident + resident->ValueOffset);
            var target = Target;
            target.CreateDate = FromFileTime(info->CreationTime);
            target.ModifyDate = FromFileTime(info->ModificationTime);
            target.AccessDate = FromFileTime(info->AccessTime);
            target.Attributes = (FileAttributes)info->FileAttributes;
        }

        private void ReadFileName(RecordAttributeHeader* attribute)
        {
            if (attribute->NonResident != 0)
            {
                return;
            }

            var resident = (ResidentAttributeHeader*)attribute;
            var fileName = (FileNameAttribute*)((byte*)resident + resident->ValueOffset);
            if (fileName->NameType == DosNameType)
            {
                return;
            }

            var name = new string((char*)((byte*)fileName + sizeof(FileNameAttribute)), 0, fileName->NameLength);
            Target._fileEntries.Add(new FileEntry
            {
                ParentRecord = fileName->ParentDirectory.FileRecordNumber,
                Name = name
            });

            // Directories carry the flag in their name attribute, not in standard information.
            Target.Attributes |= (FileAttributes)(fileName->FileAttributes & Directory);
        }

        private void ReadData(RecordAttributeHeader* attribute)
        {
            // Named data attributes are alternate streams; only the main stream counts.
            if (attribute->NameLength != 0)
            {
                return;
            }

            var target = Target;
            if (attribute->NonResident == 0)
            {
                var resident = (ResidentAttributeHeader*)attribute;
                target._dataSize = resident->ValueLength;
                if (target == this)
                {
                    _residentData = resident;
                }

                return;
            }

            var nonResident = (NonResidentAttributeHeader*)attribute;
            // The first piece of the stream (from VCN 0) holds the size of the whole stream.
            if (nonResident->LowVcn == 0)
            {
                target._dataSize = nonResident->RealSize;
                target.ReadFragments(nonResident);
            }
            else
            {
                var runs = RecordAttribute.GetDataRuns(nonResident);
                foreach (var run in runs)
                {
                    target._dataFragments.Add(new Fragment { LCN = run.StartLCN, ClusterCount = run.Length, RealSize = 0 });
                }
            }
        }

        private static DateTime FromFileTime(long fileTime)
        {
            try
            {
                return DateTime.FromFileTime(fileTime);
            }
            catch (ArgumentOutOfRangeException)
            {
                return DateTime.MinValue;
            }
        }

        protected partial class MftExtensionFileRecordParser
        {
            protected override MftFileRecordParserBase Target => _baseRecord;

            /// <summary>
            /// What an extension record holds has gone to its base record.
            /// </summary>
            protected override bool CheckParseResult()
            {
                return true;
            }
        }
    }
}
