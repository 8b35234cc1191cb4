using System.Linq;
using System.Threading.Tasks;
using Dalrotia.Acp;
using Dalrotia.Acp.Messages;
using Dalrotia.Acp.Resources.Antivirus;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Extensions;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Licensing;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Resources.Antivirus
{
    /// <summary>
    /// Reads the older antivirus's product number and lock state from the about section of its app
    /// statuses, the section whose change makes the licences refresh. Asked anew on each call; an
    /// antivirus that is not there answers not found at once.
    /// </summary>
    [ExportEx(typeof(ILegacyAvProductInfoProvider))]
    internal class LegacyAvProductInfoProvider : ILegacyAvProductInfoProvider
    {
        private readonly IAcpMessageBroker _messageBroker;
        private readonly ILogger _logger = LoggerFactory.GetLogger<LegacyAvProductInfoProvider>(Component.ConnectServicesClient);

        public LegacyAvProductInfoProvider(IAcpMessageBroker messageBroker)
        {
            _messageBroker = messageBroker;
        }

        public async Task<Maybe<(int productNumber, bool? isLocked)>> GetProductInfoAsync()
        {
            var location = LicenseBackend.AntivirusStatusesLocation;
            var result = await _messageBroker.RequestCollectionAsync<AvAppStatus>(Request.Create("GET", location.Host, location.Path));

            return result.Match(
                response => response.Payload?.Data?
                    .Select(status => status.Attributes?.SectionValue)
                    .OfType<AboutModel>()
                    .Where(about => about.ProductNumber.HasValue)
                    .Select(about => (about.ProductNumber.Value, about.IsLocked))
                    .FirstOrNone() ?? Maybe<(int productNumber, bool? isLocked)>.None,
                error =>
                {
                    _logger.Debug("No legacy antivirus product info: {Error}", error);
                    return Maybe<(int productNumber, bool? isLocked)>.None;
                });
        }
    }
}
