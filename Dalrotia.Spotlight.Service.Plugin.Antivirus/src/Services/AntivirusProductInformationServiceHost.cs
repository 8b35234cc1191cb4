/*
 * Serves antivirus product version data to clients: each GetEppProductInformation call has the
 * product-info logic initialize itself, then copies its SDK, VDF and engine versions into a
 * response marked Success.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Services
{
    using System;
    using Dalrotia.Spotlight.Common.Communication.Host;
    using Dalrotia.Spotlight.Common.Communication.Interface;
    using Dalrotia.Spotlight.Common.Interface.Response;
    using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Response;
    using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Services;
    using Common;
    using DryIocAttributes;

    [ExportEx(typeof(IAntivirusProductInformationServiceHost))]
    public class AntivirusProductInformationServiceHost : HostBaseService, IAntivirusProductInformationServiceHost
    {
        private readonly IAntivirusProductInformation _productInfoLogic;

        public AntivirusProductInformationServiceHost(IHostCommunicationService communicationService,
            IAntivirusProductInformation productInfoLogic) : base(communicationService)
        {
            _productInfoLogic = productInfoLogic;
        }

        protected override Type ClientServiceType => typeof(IAntivirusProductInformationServiceClient);

        public AntivirusProductInformationResponse GetEppProductInformation()
        {
            // Initialization runs on every request and before the three version properties are
            // read, so they are never read uninitialized.
            _productInfoLogic.InitEppProductInformation();

            var productInfo = new AntivirusProductVersion()
            {
                SdkVersion = _productInfoLogic.SdkVersion,
                VdfVersion = _productInfoLogic.VdfVersion,
                EngineVersion = _productInfoLogic.EngineVersion
            };

            return new AntivirusProductInformationResponse
            {
                Response = EResponse.Success,
                ProductInformation = productInfo
            };
        }
    }
}
