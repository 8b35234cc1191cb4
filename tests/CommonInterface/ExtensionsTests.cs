using System;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Interface.Issues;
using Xunit;

namespace Spotlight.Tests.CommonInterface
{
    public class ExtensionsTests
    {
        [Fact]
        public void Uri_PathAndQueryAreJoined_AndAnExistingParameterFollowsWhenExists()
        {
            var baseUri = new Uri("https://api.example.test/v1/");
            Assert.Equal("https://api.example.test/v1/v2/ping", baseUri.AppendPath("/v2/ping").ToString());
            Assert.Equal(baseUri, baseUri.AppendPath(string.Empty));
            Assert.Equal("https://api.example.test/v1/?a=1&filter=x", new Uri("https://api.example.test/v1/?a=1").AppendQuery("filter=x").ToString());
            // the connect services' filters come with their leading '?'
            Assert.Equal("https://api.example.test/v1/?a=1&filter=x", new Uri("https://api.example.test/v1/?a=1").AppendQuery("?filter=x").ToString());

            var uri = new Uri("https://pay.example.test/buy?winstore=false&x=1&winstore=no");
            Assert.Equal("https://pay.example.test/buy?winstore=false&x=1&winstore=no&winstore=true",
                uri.AppendQueryParam("winstore", "true").ToString());
            Assert.Equal(uri, uri.AppendQueryParam("winstore", "true", WhenExists.KeepExisting));
            Assert.Equal("https://pay.example.test/buy?winstore=true&x=1",
                uri.AppendQueryParam("winstore", "true", WhenExists.Replace).ToString());
            Assert.Equal("https://pay.example.test/buy?x-nochbtn=a%20b",
                new Uri("https://pay.example.test/buy").AppendQueryParam("x-nochbtn", "a b", WhenExists.KeepExisting).AbsoluteUri);

            Assert.True(new Uri("https://API.example.test/a").HasSameHostWith(new Uri("http://api.example.test:8080/b")));
            Assert.False(baseUri.HasSameHostWith(new Uri("https://example.test")));
        }

        [Fact]
        public void Findings_CountAsIssuesOnlyAboveOkWithAValue_AndCriticalOnlyAtCritical()
        {
            var zeroCritical = new Finding(IssueType.Malware, 0, Severity.Critical);
            var okWithValue = new Finding(IssueType.JunkFiles, 5, Severity.Ok);
            var warning = new Finding(IssueType.RegistryIssues, 2, Severity.Warning);
            var high = new Finding(IssueType.Malware, 1, Severity.High);

            Assert.False(new[] { zeroCritical, okWithValue }.ContainsIssues());
            Assert.True(new[] { okWithValue, warning }.ContainsIssues());

            Assert.False(new[] { zeroCritical, okWithValue, warning }.HaveCriticalIssue());
            Assert.True(new[] { warning, high }.HaveCriticalIssue());
        }
    }
}
