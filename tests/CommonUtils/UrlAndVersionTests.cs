using System;
using System.Net.Http;
using System.Threading.Tasks;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Framework;
using Dalrotia.Spotlight.Common.Utils.Networking;
using Dalrotia.Spotlight.Common.Utils.Networking.Url;
using DryIoc;
using DryIoc.MefAttributedModel;
using Moq;
using Xunit;

namespace Spotlight.Tests.CommonUtils
{
    public class UrlQueryEnrichmentTests
    {
        private class Parameters : IQueryParametersProvider
        {
            public IReadOnlyQueryParameterCollection GetQueryParameters()
                => QueryParameterCollection.Create(("source", "ncp"), ("lang", "de"), ("lang", "en"), ("v", "1"));
        }

        [Fact]
        public void Enrich_AddsProviderParameters_KeepsTheAddressOwnSource_AndDropsRepeatedValues()
        {
            var container = new Container();
            container.RegisterExports(typeof(ProductDefinitions).Assembly);
            container.RegisterInstance<IQueryParametersProvider>(new Parameters());
            var enricher = container.Resolve<IUrlQueryEnricher>();

            var result = enricher.Enrich(new Uri("https://shop.example/buy?source=app&lang=en#top"));

            Assert.Equal("https://shop.example/buy?source=app&lang=en&lang=de&v=1#top", result.ToString());
            Assert.Equal("https://shop.example/?source=ncp&lang=de&lang=en&v=1",
                enricher.Enrich(new Uri("https://shop.example/")).ToString());
        }

        private class WebParameters : Dalrotia.Spotlight.Common.Utils.Networking.Web.IQueryParametersProvider
        {
            public Dalrotia.Spotlight.Common.Utils.Networking.Web.IReadOnlyQueryParameterCollection GetQueryParameters()
                => Dalrotia.Spotlight.Common.Utils.Networking.Web.QueryParameterCollection.Create(("v", "1"));
        }

        [Fact]
        public void Enrich_KeepsAnEncodedAmpersandEqualsSignAndSpaceInsideTheirValue()
        {
            var container = new Container();
            container.RegisterExports(typeof(ProductDefinitions).Assembly);
            container.RegisterInstance<Dalrotia.Spotlight.Common.Utils.Networking.Web.IQueryParametersProvider>(new WebParameters());
            var address = new Uri("https://shop.example/buy?q=a%26b%3Dc%20d");

            var enriched = container.Resolve<Dalrotia.Spotlight.Common.Utils.Networking.Web.IUrlQueryEnricher>().Enrich(address);

            Assert.Equal("?q=a%26b%3Dc%20d&v=1", enriched.Query);
            container.RegisterInstance<IQueryParametersProvider>(new Parameters());
            Assert.StartsWith("?q=a%26b%3Dc%20d&source=ncp", container.Resolve<IUrlQueryEnricher>().Enrich(address).Query);
        }

        [Fact]
        public void Enrich_WritesAnOrdinaryValueAsTheAddressHadIt_AndKeepsAnEncodedPercentPlusAndHashInTheirValue()
        {
            var container = new Container();
            container.RegisterExports(typeof(ProductDefinitions).Assembly);
            container.RegisterInstance<IQueryParametersProvider>(new Parameters());
            container.RegisterInstance<Dalrotia.Spotlight.Common.Utils.Networking.Web.IQueryParametersProvider>(new WebParameters());
            var address = new Uri("https://shop.example/buy?return=https://shop.example/cart/a,b@c&sum=1%2B1%3D2%2520%23x");

            var enriched = container.Resolve<IUrlQueryEnricher>().Enrich(address);
            var webEnriched = container.Resolve<Dalrotia.Spotlight.Common.Utils.Networking.Web.IUrlQueryEnricher>().Enrich(address);

            Assert.Equal("?return=https://shop.example/cart/a,b@c&sum=1%2B1%3D2%2520%23x&source=ncp&lang=de&lang=en&v=1", enriched.Query);
            Assert.Equal("?return=https://shop.example/cart/a,b@c&sum=1%2B1%3D2%2520%23x&v=1", webEnriched.Query);
        }
    }

    public class HttpPingTests
    {
        [Fact]
        public async Task A_failed_ping_is_not_kept_so_the_next_ping_asks_again()
        {
            var requestor = new Mock<IHttpRequestor>();
            requestor.SetupSequence(r => r.GetResponseAsync(It.IsAny<Uri>()))
                .ThrowsAsync(new HttpRequestException("offline"))
                .ReturnsAsync("Microsoft NCSI");
            var ping = new HttpPing(Mock.Of<Dalrotia.Spotlight.Common.Utils.Networking.Web.IHttpRequestorFactory>(f => f.CreateUnsecure() == requestor.Object));

            await Assert.ThrowsAsync<HttpRequestException>(() => ping.PingAsync());
            Assert.True(await ping.PingAsync());
        }
    }

    public class VersionConverterTests
    {
        [Fact]
        public void Release_GivesItsVersion_UnknownReleaseTheClosestLowerOne_TooOldThrows()
        {
            var converter = new VersionConverter();
            Assert.Equal(new Version(4, 7, 2), converter.Convert(461808));
            Assert.Equal(new Version(4, 8), converter.Convert(533320));
            Assert.Equal(new Version(4, 6, 1), converter.Convert(394300));
            Assert.Throws<ArgumentOutOfRangeException>(() => converter.Convert(1000));
        }
    }
}
