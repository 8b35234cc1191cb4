using System.Collections.Generic;
using Dalrotia.Functional;

namespace Dalrotia.Spotlight.Service.Plugin.PasswordManager.IdentityAssistant.Status
{
    internal interface IIdentityAssistantProductsFactory
    {
        /// <summary>
        /// The products of a status reply; None when the reply cannot be read.
        /// </summary>
        Maybe<IReadOnlyList<IdentityAssistantProduct>> Create(string jsonPayload);
    }
}
