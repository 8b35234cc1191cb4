/*
 * Starts an external worker process that relaunches either the service and its applications or the
 * service only. Both methods share the _isRelaunching flag. While one call is starting a process,
 * a concurrent call to either method returns Ok at once and starts nothing.
 */
using System;
using System.Threading;
using Dalrotia.Spotlight.Common.Communication.Host;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils.Worker;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Services
{
    [ExportEx(typeof(IRelaunchHelperServiceBase), IfAlreadyExported.AppendNotKeyed)]
    [ExportEx(typeof(IRelaunchHelperServiceHost), IfAlreadyExported.AppendNotKeyed)]
    public class HostRelaunchHelperService : HostBaseService, IRelaunchHelperServiceHost
    {
        private readonly IWorkerProcessFactory _workerProcessFactory;

        /// <summary>
        /// 0 means idle and 1 means a relaunch process is being started. It is an int so that
        /// Interlocked can swap it atomically.
        /// </summary>
        private int _isRelaunching;

        public HostRelaunchHelperService(
            IHostCommunicationService communicationService,
            IWorkerProcessFactory workerProcessFactory) : base(communicationService)
        {
            _workerProcessFactory = workerProcessFactory;
        }

        protected override Type ClientServiceType { get; } = typeof(IRelaunchHelperServiceClient);

        public DefaultResponse RelaunchServiceAndApplications()
        {
            // CompareExchange writes 1 only when the flag is 0 and returns the previous value. A
            // result of 1 means another call holds the flag, so this call reports Ok without
            // starting anything.
            if (Interlocked.CompareExchange(ref _isRelaunching, 1, 0) == 1)
            {
                return DefaultResponse.Ok;
            }

            // The flag is cleared as soon as Start returns its result. The guard therefore covers
            // only launching the process, not the relaunch that process performs.
            var result = _workerProcessFactory.Create("RelaunchSecurityApp").Start();

            Interlocked.Exchange(ref _isRelaunching, 0);

            // Only a result other than Success is reported as an error.
            if (result != Common.Interface.ProcessStartResult.Success)
            {
                return DefaultResponse.Error;
            }

            return DefaultResponse.Ok;
        }

        public DefaultResponse RelaunchService()
        {
            if (Interlocked.CompareExchange(ref _isRelaunching, 1, 0) == 1)
            {
                return DefaultResponse.Ok;
            }

            // Same sequence as above, but the /ServiceOnly argument asks the worker to relaunch
            // the service alone.
            var result = _workerProcessFactory.Create("RelaunchSecurityApp /ServiceOnly").Start();

            Interlocked.Exchange(ref _isRelaunching, 0);

            if (result != Common.Interface.ProcessStartResult.Success)
            {
                return DefaultResponse.Error;
            }

            return DefaultResponse.Ok;
        }
    }
}
