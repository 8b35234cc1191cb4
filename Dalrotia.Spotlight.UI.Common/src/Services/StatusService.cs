/*
 * Wraps IStatusServiceClient to give the UI the current status as a cached value, as an event and
 * as an observable stream. The client's StatusChanged event updates the cached status and is
 * raised again with the new value. GetStatus queries the host only when nothing is cached yet.
 */
using System;
using System.Reactive.Linq;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Events;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils.Reactive;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using DryIoc;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Common.Services
{
    [ExportEx(typeof(IStatusService))]
    public class StatusService : IStatusService
    {
        private readonly IStatusServiceClient _statusServiceClient;
        private StatusType? _currentStatus;

        public StatusService(IStatusServiceClient statusServiceClient)
        {
            _statusServiceClient = statusServiceClient;

            _statusServiceClient.StatusChanged += (_, args) =>
            {
                _currentStatus = args.StatusType;
                StatusChanged?.Invoke(this, new EventArgs<StatusType>(args.StatusType));
            };

            // GetStatus runs here during construction to seed the stream. DistinctUntilChanged
            // drops repeated values, and Replay(1) with RefCount shares one underlying
            // subscription while any subscriber exists, giving each newcomer the last value.
            StatusFeed = Observable.FromEventPattern<StatusServiceArgs>(_statusServiceClient, nameof(_statusServiceClient.StatusChanged))
                                   .Select(x => x.EventArgs.StatusType)
                                   .ReplayLatest()
                                   .StartWith(GetStatus())
                                   .DistinctUntilChanged()
                                   .Replay(1)
                                   .RefCount();
        }

        public StatusType GetStatus()
        {
            if (!_currentStatus.HasValue)
            {
                // A null response leaves the cache empty, so this call returns the default
                // StatusType and the next call asks the host again.
                _currentStatus = _statusServiceClient.GetStatus()?.StatusType;
            }

            return _currentStatus.GetValueOrDefault();
        }

        public event EventHandler<EventArgs<StatusType>> StatusChanged;

        public IObservable<StatusType> StatusFeed { get; }
    }
}
