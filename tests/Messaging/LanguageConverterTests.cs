using System.Globalization;
using Dalrotia.Spotlight.Common.Messaging;
using Xunit;

namespace Spotlight.Tests.Messaging
{
    public class LanguageConverterTests
    {
        private readonly LanguageConverter _converter = new LanguageConverter();

        [Fact]
        public void RegionIsAddedOnlyWhereItDiffersFromTheLanguage_AndNeverToEnglish()
        {
            Assert.Equal("fr", _converter.ToLanguageTag(new CultureInfo("fr-FR")));
            Assert.Equal("pt-br", _converter.ToLanguageTag(new CultureInfo("pt-BR")));
            Assert.Equal("en", _converter.ToLanguageTag(new CultureInfo("en-GB")));
        }
    }
}
