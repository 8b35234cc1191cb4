using System;
using System.Linq;
using Dalrotia.Spotlight.Common.Interface.Settings;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Xunit;

namespace Spotlight.Tests.CommonUtils
{
    // The settings map and serializer that every settings provider rests on.
    public class SettingsTests
    {
        private enum Level { All, Alert }

        private class Payload
        {
            public string Name { get; set; }
            public int[] Values { get; set; }
        }

        [Fact]
        public void SettingsMap_GivesDefaultsOnlyForTheExactType_AndBuildsSettingsFromThem()
        {
            var map = new SettingsMap
            {
                { "Level", new SettingInfo { DefaultValue = Level.Alert } },
                { "Seconds", new SettingInfo { DefaultValue = 295 } }
            };

            Assert.Equal(Level.Alert, map.GetDefaultValue<Level>("Level"));
            Assert.Equal(0L, map.GetDefaultValue<long>("Seconds"));
            Assert.Equal(0, map.GetDefaultValue<int>("Missing"));

            var settings = map.ToSettings().InitializeFrom(new[]
            {
                new RawSetting { Name = "Level", Value = "All" },
                new RawSetting { Name = "Seconds", Value = "not a number" }
            });
            Assert.Equal(Level.All, settings.Single(s => s.Name == "Level").Value);
            Assert.Equal(295, settings.Single(s => s.Name == "Seconds").Value);
        }

        [Fact]
        public void Serializer_WritesSimpleValuesAsText_AndObjectsAsJson_BothReadBack()
        {
            Assert.Equal("Alert", SettingsSerializer.Serialize(Level.Alert));
            Assert.Equal(Level.Alert, SettingsSerializer.Deserialize<Level>(SettingsSerializer.Serialize(Level.Alert)));
            Assert.True(SettingsSerializer.Deserialize<bool>(SettingsSerializer.Serialize<object>(true)));

            var json = SettingsSerializer.Serialize(new Payload { Name = "a", Values = new[] { 1, 2 } });
            Assert.StartsWith("{", json);
            var payload = SettingsSerializer.Deserialize<Payload>(json);
            Assert.Equal("a", payload.Name);
            Assert.Equal(new[] { 1, 2 }, payload.Values);

            Assert.Null(SettingsSerializer.Serialize<string>(null));
            Assert.Equal(0, SettingsSerializer.Deserialize<int>(null));
            Assert.Equal(7, SettingsSerializer.TryDeserialize("{broken", 7));
        }
    }
}
