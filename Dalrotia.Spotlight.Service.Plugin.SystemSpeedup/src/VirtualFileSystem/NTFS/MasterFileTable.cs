/*
 * Reads an NTFS volume's master file table in chunks through unmanaged memory. The constructor
 * reads and parses the table's own file record and starts reading its data attribute. GetNextChunk
 * then returns successive pieces of that data in one reused buffer until the parser reports the
 * end. Dispose or the finalizer frees both buffers.
 */
using System;
using System.Runtime.InteropServices;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.VirtualFileSystem.NTFS.Definitions;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.VirtualFileSystem.NTFS
{
    internal unsafe class MasterFileTable : IDisposable
    {
        /// <summary>
        /// 256 KiB, the most GetNextChunk can request per call.
        /// </summary>
        private const int BufSize = 256 * 1024;

        public const uint ROOTDIRECTORY = 5;
        public const uint RESERVED_RECORDS = 23; // https://msdn.microsoft.com/library/windows/desktop/aa364583%28v=vs.85%29.aspx - Reserved fields

        private readonly IntPtr _buffer = Marshal.AllocHGlobal(BufSize);
        private readonly IDiskInfo _disk;
        private MftFileRecordParser _mftRecordParser = null;
        private bool _disposed;
        private IntPtr _mftRecordBuffer;
        private uint _offset;
        private uint _reportedLen;

        public MasterFileTable(IDiskInfo disk)
        {
            _disk = disk;
            InitMftOwnFILERecord();
            ReadMft();
        }

        public ulong MftSize => _mftRecordParser.DataSize;
        public void Dispose()
        {
            Dispose(true);
        }

        private void InitMftOwnFILERecord()
        {
            var recordLength = _disk.BytesPerFileRecord;

            _mftRecordBuffer = Marshal.AllocHGlobal((int) recordLength);

            // Read MFT own record into buffer.
            var read = DiskHelper.DiskReadAt(_disk, _mftRecordBuffer, recordLength, _disk.MftStartLCN*_disk.BytesPerCluster);
            // A short read leaves the record incomplete; the exception stores the required and
            // read lengths and the starting cluster.
            if (read != recordLength)
            {
                throw new Exception("NTFS_InitMftOwnFILERecord_SizeMismatch")
                {
                    Data =
                    {
                        {
                            "Required", recordLength
                        },
                        {
                            "Read", read
                        },
                        {
                            "At", _disk.MftStartLCN
                        }
                    }
                };
            }

            _mftRecordParser = new MftFileRecordParser(_disk);
            // Parses the table's own record as record index 0; its data attribute is what ReadMft
            // and GetNextChunk then read.
            _mftRecordParser.InitNext((byte*) _mftRecordBuffer.ToPointer(), _disk.BytesPerFileRecord, 0);
        }

        /// <summary>
        /// Gives the number of records in the table; for example, 262144000 bytes of data with
        /// 1024-byte records gives 256000.
        /// </summary>
        public ulong FileCount => _mftRecordParser.DataSize/_disk.BytesPerFileRecord;

        private void ReadMft()
        {
            _mftRecordParser.StartReadingChunks(RecordAttributeType.Data);
        }

        /// <summary>
        /// The next part of the MFT, a whole number of file records read into the table's buffer;
        /// false once the whole MFT has been read.
        /// </summary>
        public bool GetNextChunk(out IntPtr chunk, out uint length)
        {
            // The same buffer is returned on every call, so a chunk must be consumed before the
            // next call or before Dispose.
            chunk = _buffer;
            // Rounds the request down to whole records: with 3000-byte records, 262144 - 262144 %
            // 3000 = 261000. The parser can change the value through the ref, and the value left
            // after the call is the reported length.
            _reportedLen = BufSize - BufSize % _disk.BytesPerFileRecord;
            if (!_mftRecordParser.GetNextChunk((byte*)_buffer.ToPointer(), ref _reportedLen))
            {
                length = 0;
                return false;
            }

            _offset += _reportedLen;
            length = _reportedLen;
            return true;
        }

        protected virtual void Dispose(bool disposing)
        {
            // The flag keeps the buffers from being freed twice if Dispose is called again.
            if (!_disposed)
            {
                Marshal.FreeHGlobal(_mftRecordBuffer);
                Marshal.FreeHGlobal(_buffer);

                _disposed = true;

                if (disposing)
                {
                    GC.SuppressFinalize(this);
                }
            }
        }

        ~MasterFileTable()
        {
            Dispose(false);
        }
    }
}
