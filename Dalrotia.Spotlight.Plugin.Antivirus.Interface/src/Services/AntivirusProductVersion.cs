/*
 * Holds the SDK, engine and VDF versions reported for the antivirus product.
 */
using System;
namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Services
{
	public class AntivirusProductVersion
    {
        public Version SdkVersion { get; set; }
        public Version EngineVersion { get; set; }
        public Version VdfVersion { get; set; }
    }
}
