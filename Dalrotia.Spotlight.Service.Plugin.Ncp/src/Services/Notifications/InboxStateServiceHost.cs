/*
 * Lets the service publish an "inbox closed" signal to in-process listeners. NotifyClosed pushes a
 * Unit onto a subject, and ClosedFeed exposes that subject to subscribers. Only subscribers
 * attached at the time of a call receive it, because a plain Subject replays nothing. The
 * communication service and client type are handed to HostBaseService.
 */
using System;
using System.Reactive;
using System.Reactive.Subjects;
using Dalrotia.Spotlight.Common.Communication.Host;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface.Services;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.Notifications
{
    [ExportEx(typeof(IInboxStateServiceHost))]
    [ExportEx(typeof(IInboxStateService))]
    internal sealed class InboxStateServiceHost : HostBaseService, IInboxStateServiceHost, IInboxStateService, IDisposable
    {
        public InboxStateServiceHost(IHostCommunicationService communicationService)
            : base(communicationService)
        {
        }

        public IObservable<Unit> ClosedFeed => _closeFeed;

        private readonly Subject<Unit> _closeFeed = new Subject<Unit>();

        public void NotifyClosed()
        {
            _closeFeed.OnNext(Unit.Default);
        }

        public void Dispose()
        {
            // After disposal the subject can no longer publish, so NotifyClosed must not be called
            // once the host is disposed.
            _closeFeed.Dispose();
        }

        protected override Type ClientServiceType => typeof(IInboxStateServiceClient);
    }
}
