using Dalrotia.Spotlight.UI.Common.ViewModels;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Security
{
    /// <summary>
    /// The security area, parent of the security tools.
    /// </summary>
    public interface ISecurityViewModel : IToolTilesProxyViewModel
    {
    }
}
