namespace Dalrotia.Spotlight.Common.Utils.OptimizerNativeApi
{
    /// <summary>
    /// Which product's copy of the optimizer library is loaded.
    /// </summary>
    public enum OptimizerAppType
    {
        SpeedupUi,
        PrivacyUi,
        PartnerSdk
    }
}
