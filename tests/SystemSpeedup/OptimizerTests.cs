using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Interface.Definitions;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Backend;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Exclusions;
using Moq;
using Xunit;

namespace Spotlight.Tests.SystemSpeedup
{
    public class OptimizerTests
    {
        [Fact]
        public void ShippedExclusionsOfATypeAreReadPastShorterLinesOfOtherTypes()
        {
            var file = new Mock<IDefinitionFile>();
            file.Setup(f => f.ReadText(It.Is<string>(p => p.EndsWith("exclusions.sdf")))).Returns("+File=C:\\a\r\n+Boot=x\r\n+Registry=HKLM\\Software\\Vendor\r\n-Registry=HKLM\\Old\r\n");
            var userMode = new Mock<IUserModeHelperBackend>();
            userMode.Setup(u => u.ExpandEnvironmentVariables(It.IsAny<string>())).Returns<string>(s => s);
            var exclusions = new StaticExclusionListBackend(file.Object, userMode.Object);

            Assert.Equal(new[] { "HKLM\\Software\\Vendor" }, exclusions.Load(ExclusionType.Registry, 1).Exclusions);
            Assert.Equal(new[] { "x" }, exclusions.Load(ExclusionType.Boot, 1).Exclusions);
        }
    }
}
