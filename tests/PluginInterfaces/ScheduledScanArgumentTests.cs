using System;
using Dalrotia.Spotlight.Common.Interface.Services.Antivirus;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Scheduler;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Spotlight.Tests.PluginInterfaces
{
    // A scheduled antivirus scan is stored as the JSON of its argument and read back by the Id
    // discriminator when the scheduler runs it (the service's cleanup looks for the same Id).
    public class ScheduledScanArgumentTests
    {
        [Fact]
        public void StoredProfileScan_ComesBackAsProfileScan_AndBuildsItsScanRequest()
        {
            var stored = new AvScheduledScanProfileArgument(AvScanProfile.Quick, "weekly").ToString();
            Assert.Equal(AvScheduledScanArgumentBase.ProfileIdentifier, (string)JObject.Parse(stored)["Id"]);

            var restored = Assert.IsType<AvScheduledScanProfileArgument>(AvScheduledScanArgumentBase.FromArguments(stored));
            var taskId = Guid.NewGuid();
            var scan = restored.ToAntivirusScanArgs(taskId);

            Assert.Equal("weekly", scan.Name);
            Assert.Equal(new[] { AvScanProfile.Quick }, scan.Profiles);
            Assert.Empty(scan.Locations);
            Assert.Equal(taskId, scan.SchedulerTaskId);
        }

        [Fact]
        public void UnknownOrMissingId_IsRejected()
        {
            Assert.Throws<ArgumentException>(() => AvScheduledScanArgumentBase.FromArguments("{\"Id\":\"Other\"}"));
            Assert.Throws<ArgumentException>(() => AvScheduledScanArgumentBase.FromArguments("{\"id\":\"Profile\"}"));
            Assert.ThrowsAny<ArgumentException>(() => AvScheduledScanArgumentBase.FromArguments(""));
        }
    }
}
