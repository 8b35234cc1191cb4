/*
 * Controls software updates. StartScan, EnqueueUpdate, CancelQueuedUpdates and the two auto-update
 * switches return only a DefaultResponse, while progress and outcomes arrive through six events.
 * State can also be polled with the Get methods, and detected and excluded products come back in
 * the same SoftwareUpdaterCachedProductsResponse type.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Arguments.SoftwareUpdater;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Response.SoftwareUpdater;

namespace Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater
{
    public interface ISoftwareUpdaterService
	{
		SoftwareUpdaterScanStateResponse GetScanState();
		SoftwareUpdaterAutoUpdateStateResponse GetAutoUpdateState();
		DefaultResponse StartScan();
		DefaultResponse EnqueueUpdate(SoftwareUpdaterStartUpdateArgs args);
        DefaultResponse CancelQueuedUpdates();
		/// <summary>
		/// Both auto-update switches take SettingChangedSourceArgs rather than a bare flag; the
		/// direction is chosen by which method is called.
		/// </summary>
		DefaultResponse EnableAutoUpdate(SettingChangedSourceArgs args);
		DefaultResponse DisableAutoUpdate(SettingChangedSourceArgs args);
		SoftwareUpdaterLastUpdateAttemptResponse GetLastUpdateAttempt();
		SoftwareUpdaterCachedProductsResponse GetDetectedProducts();
		SoftwareUpdaterCachedProductsResponse GetExcludedProducts();
		/// <summary>
		/// ExcludeProducts takes SoftwareUpdaterExcludeProductArgs, while RemoveExcludedProduct
		/// takes SoftwareUpdaterProductArgs for a single product.
		/// </summary>
		DefaultResponse ExcludeProducts(SoftwareUpdaterExcludeProductArgs args);
		DefaultResponse RemoveExcludedProduct(SoftwareUpdaterProductArgs args);

		/// <summary>
		/// Each event has its own args type. A listener that needs the full state can still call
		/// GetScanState or GetAutoUpdateState.
		/// </summary>
		event EventHandler<SoftwareUpdaterProgressChangedArgs> ScanProgressChanged;
		event EventHandler<SoftwareUpdaterScanStateChangedArgs> ScanStateChanged;
		event EventHandler<SoftwareUpdaterScanFinishedArgs> ScanFinished;
		event EventHandler<SoftwareUpdaterUpdateStateChangedArgs> UpdateStateChanged;
		event EventHandler<SoftwareUpdaterAutoUpdateStateChangedArgs> AutoUpdateStateChanged;
		event EventHandler<SoftwareUpdaterLastUpdateAttemptChangedArgs> LastUpdateAttemptChanged;
	}
}
