/*
 * Turns the "purchase.ui.renewlastmainlicense" operation into a "renew_license" action. Its
 * parameters start empty and get only the IPM identifiers under query_params, if there are any.
 * The operation's own parameters are never read.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers.Operations
{
    using System;

    using Dalrotia.Oxygen.Ncp.Commands;
    using Dalrotia.Spotlight.Common.Interface.Notifications;

    using DryIocAttributes;

    using Newtonsoft.Json.Linq;

    [ExportEx(typeof(IPerformOperationMessageConverter))]
    internal sealed class RenewLastMainLicenseOperationConverter : IPerformOperationMessageConverter
    {
        private readonly IQueryParametersModifier _queryParametersModifier;

        public RenewLastMainLicenseOperationConverter(IQueryParametersModifier queryParametersModifier)
        {
            _queryParametersModifier = queryParametersModifier;
        }

        public bool CanConvert(PerformOperation message)
        {
            return message.OperationName == "purchase.ui.renewlastmainlicense";
        }

        public NotificationAction Convert(PerformOperation message)
        {
            // Convert checks CanConvert again, so calling it directly with any other operation
            // name throws ArgumentException.
            if (!CanConvert(message))
            {
                throw new ArgumentException(nameof(message));
            }

            JObject parameters = _queryParametersModifier.EnsureIpmIdentifiers(new JObject(), message);

            return new NotificationAction("renew_license", parameters);
        }
    }
}
