/*
 * Orders stages by where their exact runtime type sits in a fixed list, so the engine walks them
 * from the start page through the later stages to the idle stage. Comparing a stage whose type is
 * not listed throws, so a new stage type has to be added to the list before it is registered.
 */
using System;
using System.Collections.Generic;
using Dalrotia.Spotlight.Service.Core.Staging.Stages;
using Dalrotia.Spotlight.Service.Core.Staging.Stages.BackgroundScanNotification;
using Dalrotia.Spotlight.Service.Core.Staging.Stages.Discounts;
using Dalrotia.Spotlight.Service.Core.Staging.Stages.Offers;
using Dalrotia.Spotlight.Service.Core.Staging.Stages.Reengagement;
using Dalrotia.Spotlight.Service.Core.Staging.Stages.StartPage;
using Dalrotia.Spotlight.Service.Core.Staging.Stages.UpdateNotification;
using Dalrotia.Spotlight.Service.Core.Staging.Stages.WelcomePageActivate;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Staging
{
    [ExportEx(typeof(IComparer<IStage>), IfAlreadyExported.AppendNotKeyed)]
    internal sealed class StageComparer : IComparer<IStage>
    {
        public int Compare(IStage x, IStage y)
        {
            int left = IndexOf(x);
            int right = IndexOf(y);

            // Both indexes are small, so the subtraction cannot overflow. For example,
            // StartPageStage (0) against IdleHaltStage (19) gives -19, which puts the start page
            // first.
            return left - right;
        }

        private static int IndexOf(IStage stage)
        {
            // A null stage gives a null type, which matches the trailing null entry at index 20.
            // Null stages therefore sort after every listed type instead of throwing.
            int index = Array.IndexOf(OrderedStages, stage?.GetType());

            if (index < 0)
            {
                throw new InvalidOperationException($"Unknown stage {stage?.GetType()}");
            }
            return index;
        }

        /// <summary>
        /// Matching uses the exact type from GetType, so a subclass of a listed stage counts as
        /// unknown.
        /// </summary>
        private static readonly Type[] OrderedStages =
        {
            typeof(StartPageStage),
            typeof(AfterStartPageStage),
            typeof(ReengagementStage),
            typeof(DeprecatedTrialToYearlyStartedStage),
            typeof(TrialToYearlyStage),
            typeof(DeprecatedDiscountOneStage),
            typeof(DiscountTwoStage),
            typeof(DeprecatedAfterDiscountTwoStage),
            typeof(UpsellToAvProStage),
            typeof(DeprecatedDiscountThreeStage),
            typeof(SpecialBackgroundScanNotificationStage),
            typeof(DeprecatedOperaOfferStage),
            typeof(DeprecatedFreeSecurityWithoutAdsStartedStage),
            typeof(DeprecatedFreeSecurityWithoutAdsShownStage),
            typeof(DeprecatedFreeSecurityWithoutAdsStage),
            typeof(DeprecatedOldBackgroundScanNotificationsStage),
            typeof(UpdateNotificationStage),
            typeof(DeprecatedBackgroundScanNotificationsMainStage),
            typeof(MigratedProUserActivationStage),
            typeof(IdleHaltStage),
            //add new stage here
            null,
        };
    }
}
