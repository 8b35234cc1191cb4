using System;
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.UI.ViewModels.Helper.UserRegistration
{
    /// <summary>
    /// Signs the user in or registers a new account, in the embedded register page or in the
    /// browser.
    /// </summary>
    public interface IUserRegistrationFlow
    {
        event EventHandler Starting;
        event EventHandler<UserRegistrationFlowStartedEventArgs> Started;
        event EventHandler<UserRegistrationFlowResult> Finished;

        Task<UserRegistrationFlowResult> LoginUserAsync();
        Task<UserRegistrationFlowResult> RegisterUserAsync();
        Task<UserRegistrationFlowResult> RegisterUserWithEmailAsync(string email);
        Task<UserRegistrationFlowResult> UpdateUserAsync(bool checkAsync);
        void Terminate();
    }

    /// <summary>
    /// How a registration flow ended.
    /// </summary>
    public enum UserRegistrationFlowResult
    {
        None,
        ProfileUpdated
    }
}
