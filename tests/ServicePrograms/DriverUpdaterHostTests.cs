using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Communication.Host;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Interface.Services.DriverUpdater.DataContracts;
using DryIoc;
using Moq;
using Newtonsoft.Json;
using Xunit;

namespace Spotlight.Tests.ServicePrograms
{
    public class DriverUpdaterHostTests
    {
        [Fact]
        public void The_service_serves_the_driver_updater_of_the_main_window_and_answers_each_scan_and_update_to_it()
        {
            using var service = new ServiceContainer();
            var container = service.Container;
            // the pipe to the user interface: what the host sends it
            var sent = new BlockingCollection<(string Event, DefaultArgs Args)>();
            var pipe = new Mock<IHostCommunicationService>();
            pipe.Setup(p => p.SendEvent(It.IsAny<Type>(), It.IsAny<string>(), It.IsAny<DefaultArgs>()))
                .Callback((Type client, string name, DefaultArgs args) => sent.Add(($"{client.Name}.{name}", args)));
            container.RegisterInstance(pipe.Object, IfAlreadyRegistered.Replace);

            // what the connection service starts for the contract the main window's client names
            var host = (IDriverUpdaterServiceBase)(HostBaseService)container.Resolve(typeof(IDriverUpdaterServiceBase));

            Assert.Equal(EResponse.Ok, host.Scan().Response);
            Assert.True(sent.TryTake(out var scan, 20000));
            Assert.Equal("IDriverUpdaterServiceBase.DriverScanFinished", scan.Event);
            // Windows Update is not here: no drivers
            Assert.Empty(JsonConvert.DeserializeObject<List<Product>>(((DriverUpdaterServiceScanResponseArgs)scan.Args).AllProductList));

            Assert.Equal(EResponse.Ok, host.UpdateDriver(new DriverUpdaterServiceUpdateArgs { Guid = @"PCI\VEN_8086&DEV_1234" }).Response);
            Assert.True(sent.TryTake(out var update, 20000));
            Assert.Equal("IDriverUpdaterServiceBase.DriverUpdateFinished", update.Event);
            var result = JsonConvert.DeserializeObject<DriverUpdateResult>(((DriverUpdaterServiceUpdateResponseArgs)update.Args).Result);
            Assert.Equal((1, @"PCI\VEN_8086&DEV_1234", false), (result.FailedCount, result.UpdateInfos[0].DriverHardwareId, result.UpdateInfos[0].Successful));
        }
    }
}
