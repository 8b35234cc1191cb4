/*
 * Starts other host services on demand over named pipes. Start opens this service's own pipe and
 * allows several clients. A client then calls CreateService with a type name: the name is resolved
 * to a Type, the service is resolved from the DryIoc container, and its own host communication
 * service is started on a pipe built from the type name and the client process id. Each service
 * started this way, other than this instance, is remembered so that Stop can stop them all before
 * closing this service's own pipe.
 */
using System;
using System.Collections.Generic;
using DryIoc;
using Dalrotia.Spotlight.Common.Communication.Common;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Serilog;

namespace Dalrotia.Spotlight.Common.Communication.Host
{
    public class HostConnectionService : HostBaseService, IConnectionServiceHost, IConnectionServiceBase
    {
        /// <summary>
        /// Source of the services that CreateService starts; it is also passed to TryGetDetails
        /// when resolution fails.
        /// </summary>
        private readonly IContainer _container;
        private readonly ILogger _logger = LoggerFactory.GetLogger<HostConnectionService>(Component.Communication);
        /// <summary>
        /// Services that Stop must shut down. The list holds no duplicates and never this instance.
        /// </summary>
        private readonly List<HostBaseService> _startedServices = new List<HostBaseService>();

        /// <summary>
        /// The base class takes its communication service from the container, so
        /// IHostCommunicationService must be registered before this constructor runs.
        /// </summary>
        public HostConnectionService(IContainer container)
            : base(container.Resolve<IHostCommunicationService>())
        {
            _container = container;
        }

        /// <summary>
        /// Events sent through the base class are addressed to the client-side connection service.
        /// </summary>
        protected override Type ClientServiceType => typeof(IConnectionServiceClient);

        public ConnectionCreateServiceResponse CreateService(ConnectionCreateServiceArgs args)
        {
            // An unknown type name produces a logged Fail response instead of an exception.
            return TypeResolver.TryGetType(args.ServiceType)
                               .Match(t => StartService(t, args), () =>
                               {
                                   return CreateErrorResponse(args.ServiceType);
                               });
        }

        public DefaultResponse Start(string pipeName)
        {
            var communicationArgs = new HostCommunicationStartArgs
                                    {
                                        PipeName = pipeName,
                                        ParentObject = this,
                                        ParentType = GetType(),
                                        AllowMultipleClients = true,
                                    };

            return StartService(communicationArgs);
        }

        public DefaultResponse Stop()
        {
            // The result of each child Stop is ignored, so only this service's own Stop decides
            // the response. Clearing the list means later CreateService calls start with an empty
            // list.
            foreach (var service in _startedServices)
            {
                service.HostCommunicationService.Stop();
            }
            _startedServices.Clear();
            if (!HostCommunicationService.Stop())
            {
                return new DefaultResponse {Response = EResponse.Fail};
            }
            return new DefaultResponse {Response = EResponse.Success};
        }

        private ConnectionCreateServiceResponse StartService(Type type, ConnectionCreateServiceArgs args)
        {
            try
            {
                // For example, ServiceType "Foo" with ClientProcessId 4200 gives "Foo-4200", so
                // the same client asking twice gets the same pipe name.
                var pipeName = GetPipeName(args);
                var service = ResolveService(type, args.ServiceRegistrationName);

                var communicationArgs = new HostCommunicationStartArgs
                                        {
                                            PipeName = pipeName,
                                            ParentObject = service,
                                            ParentType = type,
                                        };

                return StartService(communicationArgs);
            }
            catch (Exception e)
            {
                // Container errors also log their resolution details at debug level. Every failure
                // still ends in the same Fail response.
                if (e is ContainerException ex)
                {
                    _logger.Debug("Resolve details: {Details}", ex.TryGetDetails(_container));
                }
                _logger.Error(e, "Failed to start a service");
                return CreateErrorResponse(args.ServiceType);
            }
        }

        private ConnectionCreateServiceResponse StartService(HostCommunicationStartArgs args)
        {
            // Start runs on the target object's own communication service: this instance for
            // Start(pipeName), and the resolved service for CreateService.
            var service = args.ParentObject;
            var response =
                service.HostCommunicationService.Start(args);
            if (response.Response != EResponse.Success)
            {
                _logger.Error("Cannot create service {Type} on pipe {PipeName} ({Response})",
                             args.ParentType,
                             args.PipeName,
                             response.Response);
                return new ConnectionCreateServiceResponse {Response = EResponse.Fail};
            }

            // The Contains check keeps a service that resolves to the same instance more than once
            // listed only once.
            if (service != this && !_startedServices.Contains(service))
            {
                _startedServices.Add(service);
            }
            // Returns the pipe name together with the token from the start response.
            return new ConnectionCreateServiceResponse
                   {
                       PipeName = args.PipeName,
                       Response = EResponse.Success,
                       Token = response.Token,
                   };
        }

        private HostBaseService ResolveService(Type type, string registrationName)
        {
            // A null or empty registration name uses the default registration. If the resolved
            // object is not a HostBaseService, the cast throws InvalidCastException, which the
            // caller catches.
            return string.IsNullOrEmpty(registrationName) ? (HostBaseService)_container.Resolve(type) : (HostBaseService)_container.Resolve(type, (object)registrationName);
        }

        private static string GetPipeName(ConnectionCreateServiceArgs args)
        {
            return $"{args.ServiceType}-{args.ClientProcessId}";
        }

        /// <summary>
        /// Used both for unresolvable type names and for failures after resolution, so the log says
        /// "Unknown service type" in both cases.
        /// </summary>
        private ConnectionCreateServiceResponse CreateErrorResponse(string serviceType)
        {
            _logger.Error("Unknown service type {Type}", serviceType);
            return new ConnectionCreateServiceResponse {Response = EResponse.Fail};
        }
      }
}
