/*
 * Where an updater setting changed; Unknown is the zero default.
 */
namespace Dalrotia.Spotlight.Common.Interface.Arguments.SoftwareUpdater
{
    public enum SettingChangeSource: int
    {
        Unknown = 0,
        Intro = 1,
        ScanResult = 2,
        Settings = 3
    }
}
