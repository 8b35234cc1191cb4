/*
 * Contract that returns the EPP executables' paths as a string array.
 */
namespace Dalrotia.Spotlight.Service.Worker.CrashCollector
{
    internal interface IEppInformationProvider
    {
        string[] GetEppExecutablesPaths();
    }
}
