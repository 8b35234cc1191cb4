namespace Dalrotia.Spotlight.Common.Utils.Benchmark
{
    /// <summary>
    /// Switches for the measures that keep the product's footprint small.
    /// </summary>
    public interface IBenchmarkSettings
    {
        bool IsWorkingSetTrimEnabled();
    }
}
