/*
 * Caches the SDK, engine and VDF versions read from the product information API. They start as
 * null and are filled only when InitEppProductInformation runs while the protection SDK is
 * installed. Each version is set only if its own read succeeds, so any of them can stay null.
 */
using System;
using DryIocAttributes;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Common
{
    [ExportEx(typeof(IAntivirusProductInformation))]
    internal sealed class AntivirusProductInformation : IAntivirusProductInformation
    {
        private readonly IProductInformationApi _productInfoApi;

        private readonly IEndpointProtectionInfo _protectionInfo;

        private Version _sdkVersion;
        public Version SdkVersion => _sdkVersion;

        private Version _engineVersion;
        public Version EngineVersion => _engineVersion;

        private Version _vdfVersion;
        public Version VdfVersion => _vdfVersion;

        public AntivirusProductInformation(IProductInformationApi productInfoApi, IEndpointProtectionInfo protectionInfo)
        {
            _productInfoApi = productInfoApi;
            _protectionInfo = protectionInfo;
            _sdkVersion = null;
            _engineVersion = null;
            _vdfVersion = null;
        }

        public void InitEppProductInformation()
        {
            if (_protectionInfo.IsProtectionSdkInstalled)
            {
                // A failed read leaves the field as it was instead of clearing it, so a repeated
                // call keeps values read earlier.
                _productInfoApi.SdkVersion.MatchSuccess(v => _sdkVersion = v);
                _productInfoApi.EngineVersion.MatchSuccess(v => _engineVersion = v);
                _productInfoApi.VdfVersion.MatchSuccess(v => _vdfVersion = v);
            }
        }
    }
}
