using Dalrotia.Spotlight.Core.Ui.DefaultStyles.Converters;
using Dalrotia.Spotlight.UI.Styles.Controls;
using Dalrotia.Spotlight.UI.Styles.Converter;
using Xunit;

namespace Spotlight.Tests.UiStyles
{
    public class UiStylesTests
    {
        [Fact]
        public void DataUnit_ScalesBy1024_UpToTheMinimumUnit_AndNamesTheUnitsTranslationKey()
        {
            var megabytes = DataUnit.GetDataSizeInfo(5242880L);
            Assert.Equal((5d, DataUnitType.MegaByte), (megabytes.Size, megabytes.Unit));

            var atLeastKilobytes = DataUnit.GetDataSizeInfo(512, DataUnitType.KiloByte);
            Assert.Equal((0.5d, DataUnitType.KiloByte), (atLeastKilobytes.Size, atLeastKilobytes.Unit));

            Assert.Equal(0d, DataUnit.GetDataSizeInfo(-3).Size);
            Assert.Equal("SizeUnitGB", DataUnit.GetUnitTranslationString(DataUnitType.GigaByte));
        }

        [Fact]
        public void DigitalFiltrationRule_KeepsOnlyDigits()
        {
            Assert.Equal("123", new DigitalFiltrationRule().Filter("12a-3"));
        }
    }
}
