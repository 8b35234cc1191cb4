/*
 * Invalidates the license cache whenever something may have changed the licenses: profile updates,
 * backend logout actions, app-instance and license notifications, and some antivirus status
 * messages. Every trigger goes through ThrottledRefreshAsync, which logs the reason and calls a
 * throttled wrapper around InvalidateCache. The profile subscription exists from construction and
 * is released by Dispose. The broker subscriptions are created on Start.
 */
using System;
using Dalrotia.Acp;
using Dalrotia.Acp.Messages;
using Dalrotia.Acp.Messages.JsonApi;
using Dalrotia.Acp.Resources.Antivirus;
using Dalrotia.Acp.Resources.ConnectServices;
using Dalrotia.Spotlight.Common.Interface.Management;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Core.Reactive;
using Dalrotia.Spotlight.Service.Core.Services.Licensing;
using Dalrotia.Spotlight.Service.Licensing;
using Dalrotia.Spotlight.Service.Licensing.Profile;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Licensing
{
   [ExportEx(typeof(IManagedService))]
   [ExportEx(typeof(ILicenseRefresher))]
   internal sealed class LicenseRefresher : IStartable, ILicenseRefresher
   {
      private readonly IAcpMessageBroker _messageBroker;

      private readonly ILogger _logger;
      /// <summary>
      /// Wraps InvalidateCache through ThrottledExecute; each caller passes the time span that the
      /// throttle should use.
      /// </summary>
      private readonly Action<TimeSpan> _throttledRefreshAsync;
      private readonly IDisposable _subscription;

      /// <summary>
      /// Guards CreateSubscriptions so that repeated Start calls do not register the broker
      /// handlers twice.
      /// </summary>
      private bool _isSubscribed;


      public LicenseRefresher(ILicenseCacheInvalidator licenseCacheInvalidator, IAcpMessageBroker messageBroker, ITaskRunner taskRunner, IProfileProvider profileProvider)
      {
         _logger = LoggerFactory.GetLogger<LicenseRefresher>();

         _messageBroker = messageBroker;

         _throttledRefreshAsync = taskRunner.ThrottledExecute(licenseCacheInvalidator.InvalidateCache);

         // SkipCurrentValue is applied before subscribing; this subscription is already live
         // before Start is called.
         _subscription = profileProvider.Profile.SkipCurrentValue().Subscribe(_ => OnReceiveProfileNotification());
      }


      public void Refresh()
      {
         ThrottledRefreshAsync();
      }


      public void Start()
      {
         CreateSubscriptions();
         // Start also forces one refresh, so the cache is invalidated once even if no notification
         // ever arrives.
         ThrottledRefreshAsync();
      }


      public void Dispose()
      {
         _subscription.Dispose();
      }


      private void CreateSubscriptions()
      {
         if (_isSubscribed)
            return;

         var appInstancesLocation = new ResourceLocation("backend", "/v2/app-instances");
         var actionsLocation = new ResourceLocation("backend", "/v2/actions");
         var licensesLocation = new ResourceLocation("backend", "/v2/licenses");

         _messageBroker.CreateSubscription<Actions>(actionsLocation, OnBackendActionsNotification);
         _messageBroker.CreateSubscription<AvAppStatus>(LicenseBackend.AntivirusStatusesLocation, OnReceiveAntivirusStatusNotification);
         _messageBroker.CreateSubscription(appInstancesLocation, OnAppInstancesNotification);
         _messageBroker.CreateSubscription(licensesLocation, OnReceiveLicensesNotification);

         _isSubscribed = true;
      }


      /// <summary>
      /// CallerMemberName fills in the reason with the calling method's name, e.g. "Refresh",
      /// "Start" or "OnReceiveLicensesNotification", and that name is what the debug log shows.
      /// </summary>
      private void ThrottledRefreshAsync([System.Runtime.CompilerServices.CallerMemberName] string refreshReason = null)
      {
         _logger.Debug("Triggering license refresh. Reason: {Reason}", refreshReason);
         // Every trigger passes the same 2-second span, so bursts go through the throttle instead
         // of calling InvalidateCache directly.
         _throttledRefreshAsync(TimeSpan.FromSeconds(2));
      }


      private void OnAppInstancesNotification(Notification notification)
      {
         ThrottledRefreshAsync();
      }


      private void OnBackendActionsNotification(Notification<Actions> notification)
      {
         // Only POSTed actions of type "logout" trigger a refresh; other verbs and action types
         // are ignored.
         if (notification.Verb == "POST")
         {
            if (notification.Payload?.Data?.Attributes?.ActionType == "logout")
            {
               ThrottledRefreshAsync();
            }
         }
      }


      private void OnReceiveLicensesNotification(Notification notification)
      {
         ThrottledRefreshAsync();
      }


      private void OnReceiveProfileNotification()
      {
         ThrottledRefreshAsync();
      }


      private void OnReceiveAntivirusStatusNotification(Notification<AvAppStatus> notification)
      {
         var isAboutPage = notification.Payload?.Data?.Attributes?.SectionValue is AboutModel;
         var isDelete = notification.Verb == "DELETE";

         // Refreshes when the payload's section value is an AboutModel or when the status is
         // deleted; all other status updates are ignored.
         if (isAboutPage || isDelete)
         {
            ThrottledRefreshAsync();
         }
      }
   }
}
