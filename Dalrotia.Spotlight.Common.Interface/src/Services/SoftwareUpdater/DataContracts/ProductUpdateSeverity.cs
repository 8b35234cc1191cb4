/*
 * Aliases share values: None, Unknown and Default are 0; Critical and Required 1; Important, Fatal
 * and High 2; Moderate, Recommended and Medium 3; Low, Info and Normal 4.
 */
namespace Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.DataContracts
{
    public enum ProductUpdateSeverity
    {
        None,
        Unknown = None,
        Default = None,
        Critical,
        Required = Critical,
        Important,
        Fatal = Important,
        High = Important,
        Moderate,
        Recommended = Moderate,
        Medium = Moderate,
        Low,
        Info = Low,
        Normal = Low
    }
}
