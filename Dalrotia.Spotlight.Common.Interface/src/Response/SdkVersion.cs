/*
 * Serializable record of three settable strings: product name, product version and file version.
 */
using System;

namespace Dalrotia.Spotlight.Common.Interface.Response
{
    [Serializable]
    public class SdkVersion
    {
        public string ProductName { get; set; }

        public string ProductVersion { get; set; }

        public string FileVersion { get; set; }
    }
}
