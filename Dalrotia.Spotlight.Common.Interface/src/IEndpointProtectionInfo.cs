/*
 * Read-only facts about the installed endpoint protection SDK: whether it or a third-party one is
 * installed, its install path, feature support and version. Version is a Maybe, so a missing
 * version is explicit rather than null.
 */
using System;
using Dalrotia.Functional;

namespace Dalrotia.Spotlight.Common.Interface
{
    public interface IEndpointProtectionInfo
    {
        bool IsProtectionSdkInstalled { get; }
        bool IsThirdPartyProtectionSdkInstalled { get; }
        string InstallPath { get; }
        bool IsFirewallSupported { get; }
        bool IsChangingAutoAllowTrustedAppsSupported { get; }

        Maybe<Version> Version { get; }

        Version EppFirst2025Version { get; }
    }
}
