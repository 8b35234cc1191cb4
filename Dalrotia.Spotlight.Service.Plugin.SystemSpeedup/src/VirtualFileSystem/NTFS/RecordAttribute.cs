using System;
using System.Collections.Generic;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.VirtualFileSystem.NTFS.Definitions;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.VirtualFileSystem.NTFS
{
    /// <summary>
    /// Reads the value of one attribute chunk by chunk: from the record when it is resident,
    /// else cluster run by cluster run from the volume.
    /// </summary>
    internal unsafe class RecordAttribute
    {
        private readonly IDiskInfo _disk;
        private readonly List<Fragment> _fragments = new List<Fragment>();
        private byte[] _residentValue;
        private int _fragmentIndex;
        private ulong _fragmentOffset;
        private ulong _remaining;

        public RecordAttribute(IDiskInfo disk)
        {
            _disk = disk;
        }

        /// <summary>
        /// Decodes the run list of a non-resident attribute: each run header byte gives the sizes
        /// of a length and of a signed LCN offset from the run before; an offset of no bytes is a
        /// sparse run.
        /// </summary>
        public static List<DataRun> GetDataRuns(NonResidentAttributeHeader* header)
        {
            var runs = new List<DataRun>();
            var run = (byte*)header + header->RunArrayOffset;
            var end = (byte*)header + header->Attribute.Length;
            long lcn = 0;
            while (run < end && *run != 0)
            {
                var lengthSize = *run & 0x0F;
                var offsetSize = (*run >> 4) & 0x0F;
                run++;
                if (lengthSize == 0 || lengthSize > 8 || offsetSize > 8 || run + lengthSize + offsetSize > end)
                {
                    break;
                }

                ulong length = 0;
                for (var i = 0; i < lengthSize; i++)
                {
                    length |= (ulong)run[i] << (8 * i);
                }

                run += lengthSize;
                if (offsetSize == 0)
                {
                    runs.Add(new DataRun { StartLCN = -1, Length = length });
                    continue;
                }

                long offset = 0;
                for (var i = 0; i < offsetSize; i++)
                {
                    offset |= (long)run[i] << (8 * i);
                }

                // Sign-extends the offset from its last byte.
                if ((run[offsetSize - 1] & 0x80) != 0)
                {
                    offset |= -1L << (8 * offsetSize);
                }

                run += offsetSize;
                lcn += offset;
                runs.Add(new DataRun { StartLCN = lcn, Length = length });
            }

            return runs;
        }

        public void Start(IEnumerable<Fragment> fragments)
        {
            _residentValue = null;
            _fragments.Clear();
            _fragments.AddRange(fragments);
            _fragmentIndex = 0;
            _fragmentOffset = 0;
            _remaining = 0;
            foreach (var fragment in _fragments)
            {
                _remaining += fragment.RealSize;
            }
        }

        public void Start(byte* value, uint length)
        {
            _fragments.Clear();
            _residentValue = new byte[length];
            for (var i = 0; i < length; i++)
            {
                _residentValue[i] = value[i];
            }

            _remaining = length;
        }

        /// <summary>
        /// Fills the buffer with the next part of the value; bufLen gives its size in and the
        /// number of valid bytes out. False when the whole value has been read.
        /// </summary>
        public bool GetNextChunk(byte* buffer, ref uint bufLen)
        {
            if (_remaining == 0)
            {
                bufLen = 0;
                return false;
            }

            if (_residentValue != null)
            {
                var start = (ulong)_residentValue.Length - _remaining;
                var count = (uint)Math.Min(bufLen, _remaining);
                for (var i = 0u; i < count; i++)
                {
                    buffer[i] = _residentValue[start + i];
                }

                _remaining -= count;
                bufLen = count;
                return true;
            }

            while (_fragmentIndex < _fragments.Count &&
                   _fragmentOffset >= _fragments[_fragmentIndex].ClusterCount * _disk.BytesPerCluster)
            {
                _fragmentIndex++;
                _fragmentOffset = 0;
            }

            if (_fragmentIndex >= _fragments.Count)
            {
                bufLen = 0;
                return false;
            }

            var fragment = _fragments[_fragmentIndex];
            var toRead = (uint)Math.Min(bufLen, fragment.ClusterCount * _disk.BytesPerCluster - _fragmentOffset);
            uint read;
            if (fragment.LCN < 0)
            {
                Native.memset(buffer, 0, (int)toRead);
                read = toRead;
            }
            else
            {
                read = DiskHelper.DiskReadAt(_disk, (IntPtr)buffer, toRead, (ulong)fragment.LCN * _disk.BytesPerCluster + _fragmentOffset);
                if (read == 0)
                {
                    bufLen = 0;
                    return false;
                }
            }

            _fragmentOffset += read;
            var valid = (uint)Math.Min(read, _remaining);
            _remaining -= valid;
            bufLen = valid;
            return true;
        }
    }
}
