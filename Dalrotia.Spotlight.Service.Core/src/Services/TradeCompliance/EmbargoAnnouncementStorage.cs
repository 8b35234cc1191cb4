/*
 * Records whether the embargo announcement has been made by using a flag file: the file existing
 * means announced. MarkAsAnnounced creates the file only when it is absent, so repeated calls
 * leave an existing file as it is.
 */
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Utils;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Services.TradeCompliance
{
    [ExportEx(typeof(IEmbargoAnnouncementStorage))]
    internal sealed class EmbargoAnnouncementStorage : IEmbargoAnnouncementStorage
    {
        private readonly IFileSystemBackend _fileSystem;

        public EmbargoAnnouncementStorage(IFileSystemBackend fileSystem)
        {
            _fileSystem = fileSystem;
        }


        public bool IsEmbargoAnnounced() => _fileSystem.FileExists(ProductDefinitions.TradeComplianceFlagFile);


        public void MarkAsAnnounced()
        {
            if (!_fileSystem.FileExists(ProductDefinitions.TradeComplianceFlagFile))
            {
                _fileSystem.CreateFile(ProductDefinitions.TradeComplianceFlagFile);
            }
        }
    }
}
