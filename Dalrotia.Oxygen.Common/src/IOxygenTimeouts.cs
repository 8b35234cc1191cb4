/*
 * Backoff contract: a growing current timeout plus fixed nominal and short values.
 */
using System;

namespace Dalrotia.Oxygen.Common
{
    public interface IOxygenTimeouts
    {
        TimeSpan CurrentTimeout { get; }
        TimeSpan NominalTimeout { get; }
        TimeSpan ShortTimeout { get; }

        TimeSpan CalculateTimeout();

        TimeSpan ResetTimeout();
    }
}
