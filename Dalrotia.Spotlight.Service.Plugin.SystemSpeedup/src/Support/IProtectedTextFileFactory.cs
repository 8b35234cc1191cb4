namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Support
{
    public interface IProtectedTextFileFactory
    {
        IProtectedTextFile Create(string fileName);
    }
}
