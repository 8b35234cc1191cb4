using System;
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Telemetry;
using DryIoc;
using DryIoc.MefAttributedModel;
using Xunit;

namespace Spotlight.Tests.Telemetry
{
    public class LanguageProvider : IDynamicPropertiesProvider
    {
        public IEnumerable<KeyValuePair<string, object>> GetProperties()
        {
            yield return new KeyValuePair<string, object>("Language", "de");
            yield return new KeyValuePair<string, object>("Bundle ID", "b1");
        }
    }

    public class BundleProvider : IDynamicPropertiesProvider
    {
        public IEnumerable<KeyValuePair<string, object>> GetProperties()
        {
            yield return new KeyValuePair<string, object>("Bundle ID", "b2");
        }
    }

    public class BrokenProvider : IDynamicPropertiesProvider
    {
        public IEnumerable<KeyValuePair<string, object>> GetProperties() => throw new InvalidOperationException("registry gone");
    }

    // The properties every telemetry event gets, gathered from all registered providers of a kind
    // through the contributor that Common.Telemetry exports.
    public class PropertiesContributorTests
    {
        [Fact]
        public void AllProviders_AreMerged_LaterWinsOnDuplicates_FailuresMarkTheEventIncomplete()
        {
            using (var container = new Container(rules => rules.WithMefRules()).WithMultipleSameContractNamesSupport())
            {
                container.RegisterExports(typeof(IPropertiesContributor<>).Assembly);
                container.Register<IDynamicPropertiesProvider, LanguageProvider>();
                container.Register<IDynamicPropertiesProvider, BrokenProvider>();
                container.Register<IDynamicPropertiesProvider, BundleProvider>();

                var properties = new Dictionary<string, object> { { "Screen", "Dashboard" } };
                container.Resolve<IPropertiesContributor<IDynamicPropertiesProvider>>().Contribute(properties);

                Assert.Equal("Dashboard", properties["Screen"]);
                Assert.Equal("de", properties["Language"]);
                Assert.Equal("b2", properties["Bundle ID"]);
                Assert.Equal(true, properties["Incomplete"]);
                Assert.Equal(new List<string> { typeof(BrokenProvider).ToString() }, properties["FailedPropertyProviders"]);
            }
        }
    }
}
