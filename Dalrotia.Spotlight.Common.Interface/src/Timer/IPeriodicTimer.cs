namespace Dalrotia.Spotlight.Common.Interface.Timer
{
    /// <summary>
    /// A timer that elapses at every interval until stopped.
    /// </summary>
    public interface IPeriodicTimer : ITimer
    {
    }
}
