/*
 * Serializable record of one AMSI detection: a hash and a file for the scanned data, plus every
 * malware name that matched.
 */
using System;
using System.Collections.Generic;

namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common
{
    [Serializable]
    public class AmsiDetection
    {
        public string DataHash { get; set; }
        public string DataFile { get; set; }
        public List<string> MalwareNames { get; set; }
    }
}
