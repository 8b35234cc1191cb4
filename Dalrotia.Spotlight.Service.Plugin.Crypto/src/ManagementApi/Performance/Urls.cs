/*
 * Builds performance endpoint Uris. Account-level paths take a SelsarexAccountId, and rig-level
 * paths take that account plus a RigId. Each interface yields a base path and one further path.
 */
using System;
using Dalrotia.Spotlight.Service.Plugin.Crypto.ManagementApi.Interfaces.Supplemental;

namespace Dalrotia.Spotlight.Service.Plugin.Crypto.ManagementApi.Performance
{
    public interface IPerformanceAccountUrl
    {
        Uri Path(SelsarexAccountId account);

        Uri AllRigsPath(SelsarexAccountId account);
    }

    public interface IPerformanceRigUrl
    {
        Uri Path(SelsarexAccountId account, RigId rig);

        Uri StatsSubPath(SelsarexAccountId account, RigId rig);
    }
}
