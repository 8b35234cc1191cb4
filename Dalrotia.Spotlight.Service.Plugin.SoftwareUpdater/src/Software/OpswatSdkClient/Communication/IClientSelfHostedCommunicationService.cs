/*
 * Extends the client communication service with a send that goes through only when connected; the
 * new() constraint allows constructing a T response instance.
 */
namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.OpswatSdkClient.Communication
{
    using System;
    using Dalrotia.Spotlight.Common.Communication.Interface;

    internal interface IClientSelfHostedCommunicationService: IClientCommunicationService
    {
        T SendCommandOnlyIfConnected<T>(Type type, string registrationName, string methodName, Dalrotia.Spotlight.Common.Interface.Arguments.DefaultArgs arguments)
            where T : Dalrotia.Spotlight.Common.Interface.Response.DefaultResponse, new();
    }
}
