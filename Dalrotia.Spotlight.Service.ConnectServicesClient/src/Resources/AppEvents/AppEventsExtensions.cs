/*
 * Adds small helpers for app events. One appends an experiment to an event, creating the list on
 * first use. The other turns the parsed event metadata into a bearer OAuth token for the outgoing
 * backend call.
 */
using System.Collections.Generic;
using Dalrotia.Acp.Resources.Common;
using Dalrotia.Common.Guards;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Resources.AppEvents
{
    internal static class AppEventsExtensions
    {
        /// <summary>
        /// A null experiment is ignored. Otherwise Experiments is created when it is null and the
        /// item is appended, so repeated calls add duplicates.
        /// </summary>
        public static void AddExperiment(this AppEvent appEvent, AppEvent.Experiment experiment)
        {
            if (experiment == null)
            {
                return;
            }

            (appEvent.Experiments ??= new List<AppEvent.Experiment>()).Add(experiment);
        }

        /// <summary>
        /// Wraps the metadata token as a "Bearer" token. The validator has already rejected null or
        /// empty tokens.
        /// </summary>
        public static Authentication.Data.OAuthToken ExtractToken(this Resources.AARRR.AppEventMetaData metaData)
        {
            Guard.NotNull(metaData, nameof(metaData));

            return new Authentication.Data.OAuthToken
            {
                TokenType = "Bearer",
                AccessToken = metaData.Token
            };
        }
    }
}
