using System;

namespace Dalrotia.Spotlight.Common.Interface.Issues
{
    /// <summary>
    /// Progress of a scan or resolve for one issue type, in percent, with the localization id and
    /// parameter of the text that describes the current step.
    /// </summary>
    [Serializable]
    public class Progress
    {
        public double Percent { get; set; }

        public string InfoLocId { get; set; }

        public string InfoParameter { get; set; }

        public string LastItemScanned { get; set; }
    }
}
