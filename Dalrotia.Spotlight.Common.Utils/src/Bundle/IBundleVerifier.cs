namespace Dalrotia.Spotlight.Common.Utils.Bundle
{
    /// <summary>
    /// Which product bundle this installation came with.
    /// </summary>
    public interface IBundleVerifier
    {
        bool IsSoftwareUpdaterBundle();

        bool IsSpeedupBundle();

        bool IsVpnBundle();
    }
}
