/*
 * Transfer object wrapping one user-excluded process as a string.
 */
namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Dto
{
    public class UserExcludedProcess
    {
        public string Process { get; set; }
    }
}
