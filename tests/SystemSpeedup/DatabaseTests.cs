using System.Threading.Tasks;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Service.Database;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Database;
using Moq;
using Xunit;

namespace Spotlight.Tests.SystemSpeedup
{
    public class DatabaseTests
    {
        [Fact]
        public void AWriterWaitsUntilTheReadOnlyDatabaseThatOthersUseIsReleased()
        {
            var factory = new Mock<IDatabaseServiceFactory>();
            factory.Setup(f => f.CreateDatabaseService(It.IsAny<string>(), It.IsAny<bool>())).Returns(() => Mock.Of<IDatabaseService>());
            var provider = new DatabaseProvider(factory.Object, Mock.Of<ITaskRunner>());
            provider.GetDatabase(DatabaseType.Junk);
            provider.ReleaseDatabase(DatabaseType.Junk);
            var reader = provider.GetDatabase(DatabaseType.Junk, true);

            var writer = Task.Run(() => provider.GetDatabase(DatabaseType.Junk));
            Assert.False(writer.Wait(500));
            Mock.Get(reader).Verify(d => d.Dispose(), Times.Never);

            provider.ReleaseDatabase(DatabaseType.Junk);
            Assert.True(writer.Wait(5000));
            Assert.NotSame(reader, writer.Result);
            factory.Verify(f => f.CreateDatabaseService(It.IsAny<string>(), false), Times.Exactly(2));
        }
    }
}
