/*
 * Offers the update-notification start page when the injected staging service says the
 * UpdateNotification operation can run, and returns None otherwise; the user settings passed in
 * are never read.
 */
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Interface.Staging;
using Dalrotia.Spotlight.Common.Utils.Settings;
using DryIocAttributes;
using Dalrotia.Spotlight.Common.Interface.Arguments;

namespace Dalrotia.Spotlight.Common.Utils.StartPage.UpdateNotification
{
    /// <summary>
    /// Exported under the IStartPageVariantLogic contract, the same one the light-mode page logic
    /// uses.
    /// </summary>
    [ExportEx(typeof(IStartPageVariantLogic))]
    public class UpdateNotificationPageLogic : IStartPageVariantLogic
    {
        private readonly IStagingServiceBase _stagingService;

        public UpdateNotificationPageLogic(IStagingServiceBase stagingService)
        {
            _stagingService = stagingService;
        }

        /// <summary>
        /// The decision rests wholly on whether the staging service reports that an Update
        /// operation can run.
        /// </summary>
        public Maybe<StartPageType> GetStartPageType(ISettings userSettings)
        {
            var result = _stagingService.CanRun(new StagingCanRunArgs
            {
                Operation = StagingOperation.UpdateNotification
            });

            if (!result.CanRun)
            {
                // No result is cached, so the staging service is asked again on every call.
                return Maybe<StartPageType>.None;
            }

            return StartPageType.UpdateNotification;
        }
    }
}
