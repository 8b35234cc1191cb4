/*
 * Answers the NCP license request with the license currently chosen for evaluation, using the
 * history-based retrieval strategy. If a license is present, it is converted to the NCP license
 * shape. If none is present, the reply is a None license type. Either way Result is true, so a
 * missing license is not reported as a failure.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers
{
    using System.Diagnostics.CodeAnalysis;

    using Dalrotia.Acp.Resources.ConnectClient;
    using Dalrotia.Acp.Resources.ConnectServices;
    using Dalrotia.Oxygen.Ncp.Commands;
    using Dalrotia.Spotlight.Common.Utils.Logging;
    using Dalrotia.Spotlight.Service.Core.Services.Licensing.Expiration;
    using Dalrotia.Spotlight.Service.Core.Services.Licensing.Renewal;
    using Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers.Operations;

    using License = Dalrotia.Oxygen.Ncp.Commands.License;

    using DryIocAttributes;

    using Serilog;

    [UsedImplicitly]
    [ExportEx(typeof(IMessageHandler))]
    internal sealed class LicenseMessageHandler
        : IMessageHandler, IMessageHandler<License>
    {
        private readonly ILicenseEvaluationProvider<IHistoryLicenseRetrievalStrategy> _licenseProvider;
        private readonly ILicenseConverter _licenseConverter;
        private readonly ILogger _logger = LoggerFactory.GetLogger<LicenseMessageHandler>();

        public LicenseMessageHandler(
            ILicenseEvaluationProvider<IHistoryLicenseRetrievalStrategy> licenseProvider,
            ILicenseConverter licenseConverter)
        {
            this._licenseProvider = licenseProvider;
            this._licenseConverter = licenseConverter;
        }

        public bool CanHandle(MessageBase message)
        {
            return message.Id == LicenseMessage.MessageId;
        }

        /// <summary>
        /// The non-generic interface call delegates to the typed Handle, so both entry points
        /// return the same reply.
        /// </summary>
        MessageBase IMessageHandler.Handle(MessageBase message)
        {
            return this.Handle(message);
        }

        /// <summary>
        /// Handle does not check the message id and relies on CanHandle. Match calls ConvertToNcp
        /// when a license is present and FreeLicense when it is absent.
        /// </summary>
        public MessageBase<License> Handle(MessageBase message)
        {
            return this._licenseProvider.GetLicenseToEvaluate()
                .Match(this.ConvertToNcp, this.FreeLicense);
        }

        /// <summary>
        /// Builds a successful reply whose only payload field set is LicenseType, holding the name
        /// of LicenseType.None.
        /// </summary>
        private MessageBase<License> FreeLicense()
        {
            this._logger.Warning("No main license available");
            return new MessageBase<License>
                       {
                           Result = true,
                           Payload = new License { LicenseType = LicenseType.None.ToString() }
                       };
        }

        /// <summary>
        /// The converter decides every field of the NCP license. This method only wraps the result
        /// in a successful reply.
        /// </summary>
        private MessageBase<License> ConvertToNcp(LicenseInformation license)
        {
            var ncpLicense = this._licenseConverter.Convert(license);

            // The @ operator makes Serilog log both licenses as structured objects rather than
            // their ToString output.
            this._logger.Debug("Current main license: {@License}", license);
            this._logger.Debug("NCP license information: {@License}", ncpLicense);

            return new MessageBase<License> { Result = true, Payload = ncpLicense };
        }
    }
}
