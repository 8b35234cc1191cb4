namespace Dalrotia.Spotlight.Common.Interface.Timer
{
    /// <summary>
    /// A timer that elapses once per Start.
    /// </summary>
    public interface IOneShotTimer : ITimer
    {
    }
}
