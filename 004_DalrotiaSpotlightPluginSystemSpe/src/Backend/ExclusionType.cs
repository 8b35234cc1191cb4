namespace Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Backend
{
    public enum ExclusionType
    {
        File = 0,
        RegKey = 1,
        Cookie = 2,
        Boot = 3,
    }
}
