/*
 * Registers, for the active user, a /executions resource on host launcherui.<sid> whose requests
 * open the antivirus UI. Start registers for whoever is active, and every session logon tries
 * again. Locations that are already registered are skipped, so repeated logons add no duplicates.
 * A request is answered Created only when it is a valid POST for the embedded antivirus service
 * and the launcher reports success. Anything else gets BadRequest.
 */
using System.Net;
using System.Runtime.Serialization;
using System.ServiceProcess;
using Dalrotia.Acp;
using Dalrotia.Acp.Messages;
using Dalrotia.Acp.Messages.JsonApi;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Management;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Acp;
using Dalrotia.Spotlight.Service.Core.Utils;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Resources
{
    [ExportEx(typeof(IManagedService))]
    [ExportEx(typeof(ISessionChangedHandler))]
    internal class ExecutionsRepository : IStartable, IManagedService, ISessionChangedHandler
    {
        private readonly IExtendedAcpMessageBroker _extendedAcpMessageBroker;
        private readonly IImpersonate _impersonate;
        private readonly IAntivirusUiLauncher _antivirusUiLauncher;
        private readonly ILogger _logger = LoggerFactory.GetLogger<ExecutionsRepository>(Component.ConnectServices);

        public double Priority => 80;

        public ExecutionsRepository(
            IExtendedAcpMessageBroker extendedAcpMessageBroker,
            IAntivirusUiLauncher antivirusUiLauncher, 
            IImpersonate impersonate)
        {
            _impersonate = impersonate;
            _extendedAcpMessageBroker = extendedAcpMessageBroker;
            _antivirusUiLauncher = antivirusUiLauncher;
        }

        public void Start()
        {
            // MatchSome acts only when an active user SID exists. With nobody logged on, nothing
            // is registered until a logon event.
            _impersonate.GetActiveUserSid().MatchSome(RegisterResource);
        }

        public void HandleSessionChange(SessionChangeReason reason, uint sessionId)
        {
            // Other session events, such as logoff, leave existing registrations in place.
            if (reason == SessionChangeReason.SessionLogon)
            {
                _impersonate.GetActiveUserSid().MatchSome(RegisterResource);
            }
        }

        private void HandleRequest(Request<OpenActionData> request)
        {
            // Because of short-circuiting, the launcher is invoked only for a valid request. A
            // launch that returns false also yields BadRequest.
            var status = RequestIsValid(request) && _antivirusUiLauncher.ManageAntivirus() ? HttpStatusCode.Created : HttpStatusCode.BadRequest;
            _extendedAcpMessageBroker.HandleResponse(Response.Create(request.Id, status));
        }

        private static bool RequestIsValid(Request<OpenActionData> request)
        {
            // A null request or null attributes make this false. Type is read only after
            // ServiceIdentifier matched, so the attributes are non-null by then.
            return request?.Verb == "POST" &&
                request.PayloadDataAttributes?.ServiceIdentifier == "antivirus" &&
                request.PayloadDataAttributes.Type == "embedded";
        }

        private void RegisterResource(string userSid)
        {
            // Each user SID gets its own host name, so different users end up with separate
            // resources.
            var resourceLocation = new ResourceLocation($"launcherui.{userSid}", "/executions");
            if (!_extendedAcpMessageBroker.IsResourceRegistered(resourceLocation))
            {
                _extendedAcpMessageBroker.RegisterResource<OpenActionData>(resourceLocation, HandleRequest);
                _logger.Debug("Registered executions resource. '{ResourceLocation}'", resourceLocation);
            }
        }

        [DataContract]
        internal class OpenActionData
        {
            [DataMember(Name = "serviceidentifier")]
            public string ServiceIdentifier { get; set; }

            [DataMember(Name = "type")]
            public string Type { get; set; }
        }
    }
}
