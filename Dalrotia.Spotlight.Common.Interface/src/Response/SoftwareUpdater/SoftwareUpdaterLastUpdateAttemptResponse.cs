/*
 * Response wrapping an UpdateAttempt in Maybe, so the absence of an attempt is explicit rather
 * than null.
 */
namespace Dalrotia.Spotlight.Common.Interface.Response.SoftwareUpdater
{
    using Dalrotia.Functional;

    using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater;

    [System.Serializable]
    public class SoftwareUpdaterLastUpdateAttemptResponse : DefaultResponse
    {
        public Maybe<UpdateAttempt> Attempt { get; set; }
    }
}
