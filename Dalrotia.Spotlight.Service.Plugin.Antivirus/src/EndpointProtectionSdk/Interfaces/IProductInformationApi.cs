/*
 * Declares version properties: the SDK, engine and VDF versions as Results that can carry an
 * EpSdkError, and EppEOL2024Version as a plain Version.
 */
using Dalrotia.Functional;

using System;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.EndpointProtectionSdk.Interfaces
{
    interface IProductInformationApi
    {
        Result<Version, EpSdkError> SdkVersion { get; }
        Result<Version, EpSdkError> EngineVersion { get; }
        Result<Version, EpSdkError> VdfVersion { get; }
        Version EppEOL2024Version { get; }
    }
}
