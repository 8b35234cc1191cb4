using Dalrotia.Spotlight.UI.ViewModels.Helper;
using DryIoc;
using DryIoc.MefAttributedModel;
using Xunit;

namespace Spotlight.Tests.UiViewModels
{
    /// <summary>
    /// The main UI loads UI.ViewModels.dll by name and registers its exports, with the container rules it starts with.
    /// Here only the helper classes register: the rest of the assembly needs WPF, which this runtime lacks.
    /// </summary>
    public class CompositionTests
    {
        [Fact]
        public void TheHelpersRegisterUnderTheirInterfaces_AsTheMainUiRegistersTheAssembly()
        {
            var container = new Container(Rules.Default
                .WithAutoConcreteTypeResolution()
                .WithMefAttributedModel()
                .WithoutThrowOnRegisteringDisposableTransient());
            var assembly = typeof(CommandLineArgs).Assembly;
            Assert.Equal("UI.ViewModels", assembly.GetName().Name);

            container.RegisterExports(new[] { typeof(CommandLineArgs), typeof(PromoTypeProvider), typeof(UserEngagementFlowRegulator), typeof(UserUsComplianceStatus) });

            Assert.True(container.IsRegistered<ICommandLineArgs>());
            Assert.True(container.IsRegistered<IPromoTypeProvider>());
            Assert.True(container.IsRegistered<IUserEngagementFlowRegulator>());
            Assert.True(container.IsRegistered<IUserUsComplianceStatus>());
        }
    }
}
