using System.Linq;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.VirtualFileSystem.NTFS
{
    internal unsafe partial class MftFileRecordParser
    {
        /// <summary>
        /// Each sector of the record ends with the update sequence number, and the true last two
        /// bytes are kept in the update sequence array; a sector whose ending differs was torn.
        /// </summary>
        protected override bool TestAndReplaceSectorEndings()
        {
            var usaOffset = _record->UpdateSequenceOffset;
            var sectors = _record->UpdateSequenceCount - 1;
            if (sectors <= 0 || usaOffset + 2u * _record->UpdateSequenceCount > _recLen)
            {
                return false;
            }

            var sectorSize = _recLen / (uint)sectors;
            var usa = (ushort*)(_buffer + usaOffset);
            for (var i = 0; i < sectors; i++)
            {
                var ending = (ushort*)(_buffer + (i + 1) * sectorSize - 2);
                if (*ending != usa[0])
                {
                    return false;
                }

                *ending = usa[i + 1];
            }

            return true;
        }

        /// <summary>
        /// Takes in what the attribute list places in other records, then keeps the record only
        /// when it has a name.
        /// </summary>
        protected override bool CheckParseResult()
        {
            GetRemoteAttributes().ToList().ForEach(ExploreRemoteAttribute);
            return _fileEntries.Count > 0;
        }
    }
}
