/*
 * Exposes the software updater host service to the UI as typed calls. Each public method forwards
 * to the base class's SendCommand with the expected response type and, where present, the argument
 * object, and returns whatever response comes back. HostServiceType tells the base class which
 * host contract these calls target. The events declared at the end are the ones the workflow
 * subscribes to when the first scan is started.
 */
using System;
using System.ComponentModel.Composition;
using System.Runtime.CompilerServices;
using Dalrotia.Spotlight.Common.Communication.Client;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Arguments.SoftwareUpdater;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Response.SoftwareUpdater;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.Services
{
    [ExportEx(typeof(ISoftwareUpdaterServiceClient), IfAlreadyExported = IfAlreadyExported.Keep)]
    public class SoftwareUpdaterServiceClient : ClientBaseService, ISoftwareUpdaterServiceClient
    {
        public SoftwareUpdaterServiceClient(IClientCommunicationService communicationService)
            : base(communicationService)
        {
            // Set on the communication service it is handed, before any call is made, so strict
            // event ordering applies to this client from construction on.
            communicationService.IsStrictEventOrdering = true;
        }

        /// <inheritdoc />
        protected override Type HostServiceType => typeof(ISoftwareUpdaterServiceHost);

        /// <summary>
        /// NoInlining keeps each of these methods as its own frame rather than folded into the
        /// caller. Every method follows this same pattern, so a new host call should keep the
        /// attribute and the one-line SendCommand body.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SoftwareUpdaterScanStateResponse GetScanState()
        {
            // No argument object is sent; the type parameter fixes how the reply is read.
            return SendCommand<SoftwareUpdaterScanStateResponse>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public SoftwareUpdaterAutoUpdateStateResponse GetAutoUpdateState()
        {
            return SendCommand<SoftwareUpdaterAutoUpdateStateResponse>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DefaultResponse StartScan()
        {
            return SendCommand<DefaultResponse>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DefaultResponse EnqueueUpdate(SoftwareUpdaterStartUpdateArgs args)
        {
            // Passes the update arguments through unchanged; the result is a plain
            // DefaultResponse.
            return SendCommand<DefaultResponse>(args);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DefaultResponse CancelQueuedUpdates()
        {
            return SendCommand<DefaultResponse>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DefaultResponse EnableAutoUpdate(SettingChangedSourceArgs args)
        {
            // Enable and disable take the same argument type and differ only in method name.
            return SendCommand<DefaultResponse>(args);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DefaultResponse DisableAutoUpdate(SettingChangedSourceArgs args)
        {
            return SendCommand<DefaultResponse>(args);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public SoftwareUpdaterLastUpdateAttemptResponse GetLastUpdateAttempt()
        {
            return SendCommand<SoftwareUpdaterLastUpdateAttemptResponse>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public SoftwareUpdaterCachedProductsResponse GetDetectedProducts()
        {
            // Detected and excluded product queries share one response type; the settings model
            // reads Products from either one and treats null as empty.
            return SendCommand<SoftwareUpdaterCachedProductsResponse>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public SoftwareUpdaterCachedProductsResponse GetExcludedProducts()
        {
            return SendCommand<SoftwareUpdaterCachedProductsResponse>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DefaultResponse ExcludeProducts(SoftwareUpdaterExcludeProductArgs args)
        {
            return SendCommand<DefaultResponse>(args);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DefaultResponse RemoveExcludedProduct(SoftwareUpdaterProductArgs args)
        {
            return SendCommand<DefaultResponse>(args);
        }

        #region events

        /// <summary>
        /// Of these six events, the workflow attaches handlers to ScanStateChanged, ScanFinished
        /// and UpdateStateChanged.
        /// </summary>
        public event EventHandler<SoftwareUpdaterProgressChangedArgs> ScanProgressChanged;
        public event EventHandler<SoftwareUpdaterScanStateChangedArgs> ScanStateChanged;
        public event EventHandler<SoftwareUpdaterScanFinishedArgs> ScanFinished;
        public event EventHandler<SoftwareUpdaterUpdateStateChangedArgs> UpdateStateChanged;
        public event EventHandler<SoftwareUpdaterAutoUpdateStateChangedArgs> AutoUpdateStateChanged;
        public event EventHandler<SoftwareUpdaterLastUpdateAttemptChangedArgs> LastUpdateAttemptChanged;
        #endregion
    }
}
