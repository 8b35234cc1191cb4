extern alias swu;

using System;
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules;
using DryIoc;
using swu::Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.OpswatSdkClient;
using Xunit;

namespace Spotlight.Tests.ServicePrograms
{
    public class WorkerOpswatTests
    {
        [Fact]
        public void The_software_scan_of_the_worker_asks_the_sdk_stand_in_the_worker_loads_which_cannot_serve_it()
        {
            using var container = WorkerTaskTests.WorkerContainer();

            var result = container.Resolve<IOpswatScanner>().ScanAsync(progress => { }, TimeSpan.FromSeconds(30)).Result;

            Assert.Equal(ReturnCode.NotImplemented, result.Match(products => (ReturnCode?)null, error => error.Code));
        }
    }
}
