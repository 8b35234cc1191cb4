using System;
using System.Linq;

using Dalrotia.Spotlight.Common.Communication.Host;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Plugin.PasswordManager.Interface.Services;
using Dalrotia.Spotlight.Service.Plugin.PasswordManager.IdentityAssistant;
using Dalrotia.Spotlight.Service.Plugin.PasswordManager.IdentityAssistant.Status;

using Serilog;

using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Plugin.PasswordManager.Services
{
    [ExportEx( typeof( IIdentityAssistantServiceHost ) )]
    public sealed class IdentityAssistantServiceHost : HostBaseService, IIdentityAssistantServiceHost, IDisposable
    {
        private readonly IIdentityAssistantStatus _identityAssistantStatus;
        private readonly IIdentityAssistantLicense _identityAssistantLicense;
        private readonly ITaskRunner _taskRunner;
        private readonly IDisposable _licenseFeedDisposable;
        private readonly ILogger _logger = LoggerFactory.GetLogger< IdentityAssistantServiceHost >();

        public IdentityAssistantServiceHost( IHostCommunicationService communicationService, IIdentityAssistantStatus identityAssistantStatus,
                                             IIdentityAssistantLicense identityAssistantLicense, ITaskRunner taskRunner )
            : base( communicationService )
        {
            _identityAssistantStatus = identityAssistantStatus;
            _identityAssistantLicense = identityAssistantLicense;
            _taskRunner = taskRunner;
            // Every licence feed change refreshes the status in the background; the subscription
            // lives until Dispose.
            _licenseFeedDisposable = _identityAssistantLicense.Feed.Subscribe( _ => _taskRunner.RunOnThreadPoolThread( _identityAssistantStatus.RefreshAsync ) );
        }

        protected override Type ClientServiceType
        {
            get { return typeof( IIdentityAssistantServiceClient ); }
        }

        public DefaultResponse< IdentityAssistLicense > GetLicense()
        {
            // Blocks the caller until the standalone licence check ends; any standalone licence
            // maps to IA1.
            var hasLicense = _taskRunner.RunOnThreadPoolThread( () => _identityAssistantLicense.HasStandaloneLicenseAsync() ).GetAwaiter().GetResult();
            _logger.Verbose( "Has License: {License}", hasLicense );
            var response = new DefaultResponse< IdentityAssistLicense >( hasLicense ? IdentityAssistLicense.IA1 : IdentityAssistLicense.None );

            return response;
        }

        public DefaultResponse< bool > IsSupported()
        {
            var isSupported = false;

            // Waits at most 10 seconds; on timeout the result stays false, so a slow status read
            // reports "not supported".
            _taskRunner.RunOnThreadPoolThread( () => { isSupported = _identityAssistantStatus.Products.Any(); } ).Wait( TimeSpan.FromSeconds( 10 ) );
            _logger.Verbose( "Is supported: {IsSupported}", isSupported );
            var response = new DefaultResponse< bool >( isSupported );

            return response;
        }

        public DefaultResponse< string > GetDashboardPath()
        {
            // Only a Dashboard product with a non-blank path counts; otherwise an empty string is
            // returned.
            var product = _identityAssistantStatus.Products.FirstOrDefault( p => p.TileAction == TileAction.Dashboard && !string.IsNullOrWhiteSpace( p.DashboardPath ) );
            var path = product?.DashboardPath ?? string.Empty;
            _logger.Verbose( "Dashboard path: {Path}", path );
            var response = new DefaultResponse< string >( path );

            return response;
        }

        public DefaultResponse< TileAction > GetTileAction()
        {
            // Gives Dashboard if any product has it and None otherwise; other tile actions are
            // never reported.
            var tileAction = _identityAssistantStatus.Products.FirstOrDefault( p => p.TileAction == TileAction.Dashboard )?.TileAction ?? TileAction.None;
            _logger.Verbose( "Tile action: {Action}", tileAction );
            var response = new DefaultResponse< TileAction >( tileAction );

            return response;
        }

        public void Dispose()
        {
            _licenseFeedDisposable.Dispose();
        }
    }
}
