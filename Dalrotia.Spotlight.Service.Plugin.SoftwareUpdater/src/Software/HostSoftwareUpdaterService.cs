/*
 * Exposes the software updater to host clients. Request methods delegate to the updater facade,
 * the auto-update controller or the product cache, and wrap the results in responses marked Ok.
 * The constructor subscribes to facade and auto-update events and relays each one to clients
 * through SendEvent. The relayed event names come from nameof on this class's public events, so
 * renaming one of those events changes the name clients receive. The three injected collaborators
 * are held for the service's lifetime, and no other state is kept here.
 */
using Dalrotia.Spotlight.Common.Communication.Host;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments.SoftwareUpdater;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Response.SoftwareUpdater;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater;
using Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.Caching;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software
{
    /// <summary>
    /// Registers the class in the DryIoc container under ISoftwareUpdaterServiceHost, so consumers
    /// resolve it through that interface.
    /// </summary>
    [ExportEx(typeof(ISoftwareUpdaterServiceHost))]
    public class HostSoftwareUpdaterService : HostBaseService, ISoftwareUpdaterServiceHost
    {
        private readonly ISoftwareUpdaterFacade _softwareUpdaterFacade;
        private readonly IProductCache _productCache;
        private readonly IAutoUpdateStateController _autoUpdate;

        public HostSoftwareUpdaterService(
            IHostCommunicationService communicationService,
            ISoftwareUpdaterFacade softwareUpdaterFacade,
            IProductCache productCache,
            IAutoUpdateStateController autoUpdate
            ) : base(communicationService)
        {
            // Strict event ordering is switched on for the shared communication service before any
            // forwarding handler is attached, so it is already in effect for the first relayed
            // event.
            communicationService.IsStrictEventOrdering = true;
            _softwareUpdaterFacade = softwareUpdaterFacade;
            _productCache = productCache;
            _autoUpdate = autoUpdate;

            // Each handler wraps the facade's payload in the matching args type and forwards it
            // under the matching public event's name. The handlers are never detached, so the
            // facade keeps a reference to this service for as long as the facade lives.
            _softwareUpdaterFacade.ScanProgressChanged += (sender, progressValue) =>
            {
                SendEvent(
                    nameof(ScanProgressChanged),
                    new SoftwareUpdaterProgressChangedArgs { Progress = progressValue }
                    );
            };

            _softwareUpdaterFacade.ScanStateChanged += (sender, newState) =>
            {
                SendEvent(
                    nameof(ScanStateChanged),
                    new SoftwareUpdaterScanStateChangedArgs { NewState = newState }
                    );
            };

            _softwareUpdaterFacade.ScanFinished += (sender, args) =>
            {
                // The Products and State of the facade's args are assigned into a new args object;
                // the Products reference is handed on as it is.
                SendEvent(
                    nameof(ScanFinished),
                    new SoftwareUpdaterScanFinishedArgs { Products = args.Products, State = args.State }
                    );
            };

            _softwareUpdaterFacade.UpdateStateChanged += (sender, states) =>
            {
                SendEvent(
                    nameof(UpdateStateChanged),
                    new SoftwareUpdaterUpdateStateChangedArgs { NewStates = states }
                    );
            };

            _softwareUpdaterFacade.LastUpdateAttemptChanged += (sender, updateAttempt) =>
            {
                SendEvent(
                    nameof(LastUpdateAttemptChanged),
                    new SoftwareUpdaterLastUpdateAttemptChangedArgs { Attempt = updateAttempt }
                );
            };

            // Auto-update state comes from the separate controller rather than the facade, but it
            // is relayed the same way.
            _autoUpdate.StateChanged += (object sender, AutoUpdateState state) =>
            {
                SendEvent(
                    nameof(AutoUpdateStateChanged),
                    new SoftwareUpdaterAutoUpdateStateChangedArgs { State = state }
                    );
            };
        }

        /// <summary>
        /// Supplies the client-side contract type, ISoftwareUpdaterServiceClient, to the base
        /// class.
        /// </summary>
        protected override System.Type ClientServiceType => typeof(ISoftwareUpdaterServiceClient);

        /// <summary>
        /// The names of these events are the identifiers passed to SendEvent by the constructor's
        /// handlers.
        /// </summary>
        public event System.EventHandler<SoftwareUpdaterProgressChangedArgs> ScanProgressChanged;
        public event System.EventHandler<SoftwareUpdaterScanStateChangedArgs> ScanStateChanged;
        public event System.EventHandler<SoftwareUpdaterScanFinishedArgs> ScanFinished;
        public event System.EventHandler<SoftwareUpdaterUpdateStateChangedArgs> UpdateStateChanged;
        public event System.EventHandler<SoftwareUpdaterAutoUpdateStateChangedArgs> AutoUpdateStateChanged;
        public event System.EventHandler<SoftwareUpdaterLastUpdateAttemptChangedArgs> LastUpdateAttemptChanged;

        /// <summary>
        /// Reads the current scan state from the facade. Response is Ok whenever that call returns;
        /// an exception from the facade propagates instead.
        /// </summary>
        public SoftwareUpdaterScanStateResponse GetScanState()
        {
            return new SoftwareUpdaterScanStateResponse
            {
                Response = EResponse.Ok,
                State = _softwareUpdaterFacade.GetScanState()
            };
        }

        public SoftwareUpdaterAutoUpdateStateResponse GetAutoUpdateState()
        {
            return new SoftwareUpdaterAutoUpdateStateResponse
            {
                Response = EResponse.Ok,
                State = _autoUpdate.GetState(),
            };
        }

        /// <summary>
        /// The scan is tagged OperationSource.User. Ok only means the facade call returned without
        /// throwing.
        /// </summary>
        public DefaultResponse StartScan()
        {
            _softwareUpdaterFacade.StartScan(OperationSource.User);
            return new DefaultResponse { Response = EResponse.Ok };
        }

        /// <summary>
        /// args must be non-null. Its ProductIds are handed to the facade as a user operation.
        /// </summary>
        public DefaultResponse EnqueueUpdate(SoftwareUpdaterStartUpdateArgs args)
        {
            _softwareUpdaterFacade.EnqueueUpdate(args.ProductIds, OperationSource.User);
            return new DefaultResponse { Response = EResponse.Ok };
        }

        public DefaultResponse CancelQueuedUpdates()
        {
            _softwareUpdaterFacade.CancelQueuedUpdates();
            return new DefaultResponse { Response = EResponse.Ok };
        }

        public DefaultResponse EnableAutoUpdate(SettingChangedSourceArgs args)
        {
            // Builds a fresh AutoUpdateState with only IsEnabled set, and passes args.Source to
            // the controller as the origin of the change.
            _autoUpdate.SetState(new AutoUpdateState { IsEnabled = true }, args.Source);
            return new DefaultResponse { Response = EResponse.Ok };
        }

        public DefaultResponse DisableAutoUpdate(SettingChangedSourceArgs args)
        {
            _autoUpdate.SetState(new AutoUpdateState { IsEnabled = false }, args.Source);
            return new DefaultResponse { Response = EResponse.Ok };
        }

        public SoftwareUpdaterLastUpdateAttemptResponse GetLastUpdateAttempt()
        {
            return new SoftwareUpdaterLastUpdateAttemptResponse
            {
                Response = EResponse.Ok,
                Attempt = _softwareUpdaterFacade.GetLastUpdateAttempt()
            };
        }

        /// <summary>
        /// The detected and excluded lists are both read from the product cache, not from the
        /// facade.
        /// </summary>
        public SoftwareUpdaterCachedProductsResponse GetDetectedProducts()
        {
            return new SoftwareUpdaterCachedProductsResponse
            {
                Response = EResponse.Ok,
                Products = _productCache.GetDetectedProducts()
            };
        }

        public SoftwareUpdaterCachedProductsResponse GetExcludedProducts()
        {
            return new SoftwareUpdaterCachedProductsResponse
            {
                Response = EResponse.Ok,
                Products = _productCache.GetExcludedProducts()
            };
        }

        /// <summary>
        /// Adds every product in args to the cache's exclusion list. It returns the shared
        /// DefaultResponse.Ok instead of building a new response.
        /// </summary>
        public DefaultResponse ExcludeProducts(SoftwareUpdaterExcludeProductArgs args)
        {
            _productCache.AddExcludedProducts(args.Products);
            return DefaultResponse.Ok;
        }

        public DefaultResponse RemoveExcludedProduct(SoftwareUpdaterProductArgs args)
        {
            _productCache.RemoveExcludedProduct(args.Product);
            return DefaultResponse.Ok;
        }
    }
}
