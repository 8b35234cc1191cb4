/*
 * Declares product updating: one product together with a manual update URI, or several by
 * identifier, cancelling queued updates, setting auto-update along with the source of the change,
 * and reading the last attempt.
 */
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.DataContracts;
using Dalrotia.Spotlight.Common.Interface.Settings;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Dalrotia.Spotlight.Common.Interface.Arguments.SoftwareUpdater;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.Services
{
    public interface IProductUpdater
    {
        event EventHandler<AutoUpdateState> AutoUpdateToggled;
        event EventHandler<UpdateAttempt> LastUpdateAttemptChanged;

        Task StartUpdateSingleAsync(ProductIdentifier productId, Uri manualUpdateUri);

        Task StartUpdateMultipleAsync(IEnumerable<ProductIdentifier> productIds);

        void CancelQueuedUpdates();

        Task SetAutoUpdateAsync(bool isEnabled, SettingChangeSource source);

        /// <summary>
        /// Returns a Maybe, so the absence of any earlier attempt is expressed without null.
        /// </summary>
        Maybe<UpdateAttempt> GetLastUpdateAttempt();
    }
}
