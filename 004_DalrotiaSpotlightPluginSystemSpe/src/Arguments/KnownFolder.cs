namespace Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments
{
    public enum KnownFolder
    {
        None = 0,
        Downloads = 1,
        Documents = 2,
        Pictures = 3,
        Music = 4,
        Videos = 5
    }
}
