using System;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Optimizer.Interfaces
{
    /// <summary>
    /// Whether a rule applies to a folder (Active) or may apply deeper below it (InSubFolder).
    /// </summary>
    [Flags]
    public enum Validities
    {
        None = 0,
        Active = 1,
        InSubFolder = 2
    }
}
