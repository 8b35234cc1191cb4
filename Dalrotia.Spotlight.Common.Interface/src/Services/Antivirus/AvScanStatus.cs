/*
 * States of an antivirus scan. Running is 0, so a default-initialised status reads as Running.
 */
namespace Dalrotia.Spotlight.Common.Interface.Services.Antivirus
{
    public enum AvScanStatus
    {
        Running,
        Stopped,
        Finished,
        Error
    }
}
