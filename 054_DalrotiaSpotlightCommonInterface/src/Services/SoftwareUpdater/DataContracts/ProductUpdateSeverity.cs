namespace Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.DataContracts
{
    /// <summary>
    /// None is 0; the other members run from Critical down to Low.
    /// </summary>
    public enum ProductUpdateSeverity
    {
        None,
        Critical,
        Important,
        Moderate,
        Low
    }
}
