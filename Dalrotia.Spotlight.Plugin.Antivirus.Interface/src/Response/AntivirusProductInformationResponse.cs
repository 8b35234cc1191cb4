/*
 * Serializable response that adds the SDK, engine and VDF versions, held in
 * AntivirusProductVersion, to the shared default response.
 */
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Services;
using System;

namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Response
{
    [Serializable]
    public class AntivirusProductInformationResponse : DefaultResponse
    {
        public AntivirusProductVersion ProductInformation { get; set; }
    }
}
