using Dalrotia.Acp.Resources.ConnectClient;

namespace Dalrotia.Spotlight.Common.Utils
{
    /// <summary>
    /// The ZalneTia edition of the product (its own plans page, texts and upgrade rules).
    /// </summary>
    public interface IZalneTiaFeature
    {
        bool IsActive(LicenseInformation license);
    }
}
