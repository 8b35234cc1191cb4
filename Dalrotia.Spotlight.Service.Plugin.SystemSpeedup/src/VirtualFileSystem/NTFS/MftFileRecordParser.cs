/*
 * Parses base file records of the master file table and follows attribute-list entries into
 * extension records. Records whose base reference is set are counted and rejected here. For an
 * unnamed remote attribute entry that passes the range checks, the referenced record is read from
 * disk into a temporary buffer and handed to an extension parser bound to this parser.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.VirtualFileSystem.NTFS.Definitions;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.VirtualFileSystem.NTFS
{
    internal unsafe partial class MftFileRecordParser : MftFileRecordParserBase
    {
        private readonly MftExtensionFileRecordParser _extensionRecordParser;

        public MftFileRecordParser(IDiskInfo disk) : base(disk)
        {
            _extensionRecordParser = new MftExtensionFileRecordParser(this);
        }

        protected override bool TestBaseFileReference()
        {
            if (_record->BaseFileReference.FileRecordNumber != 0) // It's extension to base record
            {
                _extensionRecordCount++;
                return false;
            }
            return true;
        }

        private bool AnalyseRemoteAttribute(AttributeListItemHeader* entry)
        {
            if (entry->NameLength != 0) // Remote named attribute 
            {
                return false;
            }

            if (entry->LowVcn >= _disk.TotalClusterCount) // BAD_FRN
            {
                return false;
            }

            var recordIndex = entry->FileReferenceNumber.FileRecordNumber;
            if (recordIndex > _disk.TotalClusterCount*4 ) // BAD_FILE_RECORD_NUMBER
            {
                return false;
            }

            var recLen = _disk.BytesPerFileRecord;
            // The buffer holds exactly one file record and is freed in the finally block whether
            // the read or the parse succeeds, fails or throws.
            var buffer = Marshal.AllocHGlobal((int)recLen);
            try
            {
                if (DiskHelper.DiskReadSingleFileRecord(_disk, entry->FileReferenceNumber, buffer))
                {
                    byte* bufferPtr = (byte*) buffer.ToPointer();
                    // Returns true only when both the disk read and the extension parser's
                    // InitNext succeed.
                    if (_extensionRecordParser.InitNext(bufferPtr, recLen, recordIndex))
                    {
                        return true;
                    }
                }
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
            return false;
        }

        private void ExploreRemoteAttribute(KeyValuePair<ulong, IntPtr> e)
        {
            // Adapter for pairs whose value points to an attribute-list entry; the result of the
            // analysis is discarded.
            AnalyseRemoteAttribute((AttributeListItemHeader*) e.Value.ToPointer());
        }
    }
}
