/*
 * Takes GpuSample values through AddSample, exposes RecentSample, and raises SampleEvaluated
 * carrying a GpuSample.
 */
using System;

namespace Dalrotia.Spotlight.Service.Plugin.Crypto.Miner.Control
{
    public interface IGpuSampler
    {
        event EventHandler<GpuSample> SampleEvaluated;

        void AddSample(GpuSample sample);
        GpuSample RecentSample { get; }
    }
}
