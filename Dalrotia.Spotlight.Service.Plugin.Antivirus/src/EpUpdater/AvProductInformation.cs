using System;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.EpUpdater
{
    /// <summary>
    /// The SDK, engine and definitions versions read at one moment; a version that could not be
    /// read stays null.
    /// </summary>
    internal sealed class AvProductInformation
    {
        public Version SdkVersion { get; set; }

        public Version EngineVersion { get; set; }

        public Version VdfVersion { get; set; }

        /// <summary>
        /// Writes the versions that are known to the antivirus settings section; unknown ones keep
        /// what was stored before.
        /// </summary>
        public void SaveIn(IGlobalSettings settings)
        {
            Save(settings, "EppSdkVersion", SdkVersion);
            Save(settings, "EppEngineVersion", EngineVersion);
            Save(settings, "EppVdfVersion", VdfVersion);
        }

        private static void Save(IGlobalSettings settings, string name, Version version)
        {
            if (version != null)
            {
                settings.Write(SettingsSections.Antivirus, name, version.ToString());
            }
        }
    }
}
