/*
 * Declares the logout-detection flow states, defaulting to Inapplicable, and calls to mark,
 * complete, reset or check the flow and count login page showings.
 */
namespace Dalrotia.Spotlight.Service.Core.LogoutDetection
{
    internal enum State
    {
        Inapplicable,
        LoginPending,
        Completed,
        Reset,
    }

    internal interface IStateModel
    {
        void SetAsAffected();

        void CompleteFlow();

        void ResetFlow();

        bool ShouldStartFlow();

        void IncreaseLoginPageShownCount();
    }
}
