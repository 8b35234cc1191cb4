/*
 * Applies an experiment carried by an incoming message. The message is forwarded through the NCP
 * communicator, and then a model built from the experiment is applied locally. CanHandle accepts
 * only the apply-experiment id, and only while the experiment feature is enabled; when the feature
 * is off it logs an error and declines. Handle does not recheck the feature, so it relies on
 * callers consulting CanHandle first.
 */
using Dalrotia.Common.Guards;
using Dalrotia.Oxygen.Ncp.Bridge.Api.Core;
using Dalrotia.Oxygen.Ncp.Commands;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Ncp;
using Dalrotia.Spotlight.Service.Plugin.Ncp.Communication;
using Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers.Models;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers
{
    [ExportEx(typeof(IMessageHandler))]
    internal sealed class ApplyExperimentMessageHandler : IMessageHandler
    {
        private readonly IExperimentModelFactory _experimentModelFactory;
        private readonly INcpExperimentFeature _ncpExperimentFeature;
        private readonly INcpCommunicator _ncpCommunicator;

        private readonly ILogger _logger = LoggerFactory.GetLogger<ApplyExperimentMessageHandler>();

        public ApplyExperimentMessageHandler(INcpExperimentFeature ncpExperimentFeature, INcpCommunicator ncpCommunicator,
            IExperimentModelFactory experimentModelFactory)
        {
            _ncpExperimentFeature = ncpExperimentFeature;
            _ncpCommunicator = ncpCommunicator;
            _experimentModelFactory = experimentModelFactory;
        }

        public bool CanHandle(MessageBase message)
        {
            if (message.Id != ApplyExperimentMessage.MessageId)
            {
                return false;
            }

            if (!_ncpExperimentFeature.IsEnabled())
            {
                _logger.Error("Apply Experiment called, but NCP experiment handling is disabled!");
                return false;
            }

            return true;
        }

        public MessageBase Handle(MessageBase message)
        {
            // Both checks run before anything is sent or applied, so a message of another type or
            // one without an experiment never reaches the communicator or the model factory.
            var applyExperimentMessage = Guard.IsOfType<ApplyExperimentMessage>(message, nameof(message));

            var experiment = Guard.NotNull(applyExperimentMessage.Experiment, nameof(applyExperimentMessage.Experiment));
            
            // The command goes out first and its response is discarded. The local model is applied
            // afterwards whatever the send returned.
            _ncpCommunicator.SendCommand<Nil>(applyExperimentMessage);
            var experimentModel = _experimentModelFactory.Create(experiment);
            experimentModel.Apply();

            return new MessageBase<Nil> {Result = true};
        }
    }
}
