/*
 * Decides whether a flow should start, marks it complete, and raises the login page shown count
 * once per call.
 */
using Dalrotia.Spotlight.Common.Interface.Response;

namespace Dalrotia.Spotlight.Common.Interface.Services.LogoutDetection
{
    public interface IStateModelServiceBase
    {
        ShouldStartFlowResponse ShouldStartFlow();
        DefaultResponse CompleteFlow();
        DefaultResponse IncreaseLoginPageShownCount();
    }
}
