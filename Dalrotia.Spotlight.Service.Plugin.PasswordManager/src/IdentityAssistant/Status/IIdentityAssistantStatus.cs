using System.Collections.Generic;
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.Service.Plugin.PasswordManager.IdentityAssistant.Status
{
    public interface IIdentityAssistantStatus
    {
        /// <summary>
        /// The products of the last status read; read from the backend on first use.
        /// </summary>
        IReadOnlyList<IIdentityAssistantProduct> Products { get; }

        /// <summary>
        /// Reads the status again; the products stay as they were when the read fails.
        /// </summary>
        Task RefreshAsync();
    }
}
