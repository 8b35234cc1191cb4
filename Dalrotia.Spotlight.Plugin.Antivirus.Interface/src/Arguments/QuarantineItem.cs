/*
 * Describes one quarantined item as a serializable DefaultArgs. It holds the item's Id, detection
 * name, source path, date and kind, plus the Clean and Restored flags.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Newtonsoft.Json;

namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments
{
    [Serializable]
    public class QuarantineItem : DefaultArgs
    {
        public string Id { get; set; }

        public string InfectionName { get; set; }

        public string SourceFilePath { get; set; }

        public DateTime Date { get; set; }

        public QuarantineType QuarantineType { get; set; }

        public bool Clean { get; set; }

        public bool Restored { get; set; }
    }
}
