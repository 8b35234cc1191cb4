using System.Collections.Generic;
using System.Linq;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Common.Utils.DiskSpace
{
    /// <summary>
    /// Frees space from the product's temporary files and downloaded updates. Nothing is deleted
    /// when all of them together would not free the size asked for.
    /// </summary>
    [ExportEx(typeof(IDiskSpaceProvider))]
    public sealed class DiskSpaceProvider : IDiskSpaceProvider
    {
        private readonly IReadOnlyCollection<IFreeUpSpaceStrategy> _strategies;

        public DiskSpaceProvider()
            : this(new IFreeUpSpaceStrategy[]
            {
                new FolderFreeUpSpaceStrategy(ProductDefinitions.TempFilePath),
                new FolderFreeUpSpaceStrategy(ProductDefinitions.UpdateDownloadLocation),
                new FolderFreeUpSpaceStrategy(ProductDefinitions.UpdateDownloadLocationThirdParty)
            })
        {
        }

        internal DiskSpaceProvider(IReadOnlyCollection<IFreeUpSpaceStrategy> strategies)
        {
            _strategies = strategies;
        }

        public bool FreeUpSpace(long size)
        {
            if (_strategies.Sum(strategy => strategy.GetCleanupPotential()) < size)
            {
                return false;
            }

            long freed = 0;
            foreach (var strategy in _strategies)
            {
                if (freed >= size)
                {
                    break;
                }

                freed += strategy.FreeUpSpace(size - freed);
            }

            return freed >= size;
        }
    }
}
