/*
 * Scan and Update are aliases: None is 0, Scanning and Scan are 1, Updating and Update are 2.
 */
namespace Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.DataContracts
{
    public enum Operation
    {
        None,
        Scanning,
        Scan = Scanning,
        Updating,
        Update = Updating
    }
}
