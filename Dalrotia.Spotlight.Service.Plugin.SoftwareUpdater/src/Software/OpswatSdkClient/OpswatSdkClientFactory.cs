/*
 * Builds the client the rest of the plugin uses to talk to the SDK worker. It holds the injected
 * service client, status processor, settings and clock, and passes them to a new
 * SpotlightOpswatSdkClient on each Create call.
 */
#region

using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater;
using Dalrotia.Spotlight.Common.Utils.Timer;
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using DryIocAttributes;

#endregion

namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.OpswatSdkClient
{
    [ExportEx(typeof(IOpswatSdkClientFactory))]
    internal class OpswatSdkClientFactory : IOpswatSdkClientFactory
    {
        private readonly IClock _clock;
        private readonly IFileVersionInfoFactory _fileVersionInfoFactory;
        private readonly IGlobalSettings _settings;
        private readonly IStatusProcessor _statusProcessor;

        private readonly IOpswatSdkServiceClient _opswatSdkServiceClient;

        public OpswatSdkClientFactory(IOpswatSdkServiceClient opswatSdkServiceClient, IFileVersionInfoFactory fileVersionInfoFactory,
            IStatusProcessor statusProcessor, IGlobalSettings settings, IClock clock)
        {
            _opswatSdkServiceClient = opswatSdkServiceClient;
            _fileVersionInfoFactory = fileVersionInfoFactory;
            _statusProcessor = statusProcessor;
            _settings = settings;
            _clock = clock;
        }

        /// <summary>
        /// Each call returns a new client with its own version provider, built from the file
        /// version factory. The service client and the other dependencies are shared by every
        /// client this factory creates.
        /// </summary>
        public ISwuSpotlightClient Create()
        {
            return new SpotlightOpswatSdkClient(_opswatSdkServiceClient, new OpswatSdkVersionProvider(_fileVersionInfoFactory), _statusProcessor, _settings, _clock);
        }
    }
}
