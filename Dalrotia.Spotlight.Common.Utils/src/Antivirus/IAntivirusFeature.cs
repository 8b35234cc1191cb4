namespace Dalrotia.Spotlight.Common.Utils.Antivirus
{
    /// <summary>
    /// Whether the antivirus of the product is installed and usable.
    /// </summary>
    public interface IAntivirusFeature
    {
        bool IsAvailable { get; }
    }
}
