/*
 * Declares the view switches a driver updater screen offers: intro, scan progress, a result view
 * built from scan products and refreshed with update results, update progress, update done and
 * update error.
 */
using Dalrotia.Spotlight.Common.Interface.Services.DriverUpdater.DataContracts;
using Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.DriverUpdater.Helper;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.DriverUpdater.ViewModels
{
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public interface IDriverUpdaterProxyViewModel
    {
        void ShowIntroView();

        void ShowScanProgressView();

        void InitializeResultView(List<Product> scanResult);

        void UpdateResultView(List<DriverUpdateResult> updateResults);

        void ShowResultView(bool showAllDrivers);

        /// <summary>
        /// The count of outdated drivers taken before the update is handed to the progress, done
        /// and error views alike; the error view also gets the requested drivers next to the
        /// results.
        /// </summary>
        void ShowUpdateProgressView(List<DriverListElement> requestedDriverUpdates, int outdatedDriverCountBeforeUpdate);

        void ShowUpdateDoneView(List<DriverUpdateResult> updateResult, int outdatedDriverCountBeforeUpdate);

        void ShowUpdateErrorView(List<DriverUpdateResult> updateResult, List<DriverListElement> requestedDriverUpdates, int outdatedDriverCountBeforeUpdate);
    }
}
