/*
 * Activates the identity assistant asynchronously with optional extra parameters.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.UI.Plugin.PasswordManager.ViewModels
{
    internal interface IIdentityAssistantActivator
    {
        /// <summary>
        /// The parameters default to null, so callers may omit them.
        /// </summary>
        Task ActivateAsync(IReadOnlyDictionary<string, string> additionalParameters = default(IReadOnlyDictionary<string, string>));
    }
}
