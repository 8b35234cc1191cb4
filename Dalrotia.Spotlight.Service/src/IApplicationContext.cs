namespace Dalrotia.Spotlight.Service
{
    /// <summary>
    /// How the service process runs once started: as a Windows service or in a console.
    /// </summary>
    public interface IApplicationContext
    {
        void Run();
    }
}
