/*
 * Provides test endpoints over the host communication channel: echoing input, returning a fixed
 * string, throwing, doing nothing, and replying later through an event. TestWithArgsAsync returns
 * success at once and raises TestWithArgsAsyncFinished about 500 ms later on a background task.
 * The constructor's handler forwards that event to clients through SendEvent.
 */
using System;
using System.Threading.Tasks;
using Dalrotia.Spotlight.Common.Communication.Host;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Services
{
    [ExportEx(typeof(ITestServiceHost))]

    public class HostTestService : HostBaseService, ITestServiceHost
    {
        public event EventHandler<TestServiceArgs> TestWithArgsAsyncFinished;

        protected override Type ClientServiceType => typeof(ITestServiceClient);

        public HostTestService(IHostCommunicationService communicationService) : base(communicationService)
        {
            // Because the class subscribes to its own event here, every raise, whether from
            // TestWithArgsAsync or elsewhere, is relayed to clients under the event's name with
            // the same arguments.
            TestWithArgsAsyncFinished += (sender, response) =>
            {
                SendEvent(nameof(TestWithArgsAsyncFinished), response);
            };


        }

        public TestServiceResponse TestNoArgs()
        {
            return new TestServiceResponse
            {
                Response = EResponse.Successful,
                ReturnData = "No data"
            };
        }

        /// <summary>
        /// Always throws InvalidOperationException and never returns a response.
        /// </summary>
        public TestServiceResponse TestWhichExcepts()
        {
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Echoes InputData back unchanged; a null args throws NullReferenceException when
        /// InputData is read.
        /// </summary>
        public TestServiceResponse TestWithArgs(TestServiceArgs args)
        {
            return new TestServiceResponse
            {
                Response = EResponse.Successful,
                ReturnData = args.InputData
            };
        }

        /// <summary>
        /// The returned response only confirms that the work was started. InputData is copied into
        /// new args before the event fires, and the delay blocks the thread running the background
        /// task for 500 ms.
        /// </summary>
        public DefaultResponse TestWithArgsAsync(TestServiceArgs args)
        {
            Task.Factory.StartNew(() =>
            {
                System.Threading.Thread.Sleep(500);
                TestWithArgsAsyncFinished?.Invoke(this, new TestServiceArgs{InputData = args.InputData});
            });

            return new DefaultResponse
            {
                Response = EResponse.Successful
            };
        }

        /// <summary>
        /// Both void methods do nothing and return immediately.
        /// </summary>
        public void VoidTestNoArgs()
        {
           
        }

        public void VoidTestWithArgs(TestServiceArgs args)
        {
            
        }
    }
}
