using System.Threading.Tasks;

namespace Dalrotia.Spotlight.Service.Plugin.PasswordManager.IdentityAssistant
{
    public interface IIdentityAssistantScanner
    {
        Task<ScanResult> ScanAsync();
    }
}
