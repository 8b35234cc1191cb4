namespace Dalrotia.Spotlight.Common.Utils.CascadingIpms
{
    /// <summary>
    /// Reports whether in-product messages may cascade from one stage to the next.
    /// </summary>
    public interface ICascadingIpmsFeature
    {
        bool IsEnabled();
    }
}
