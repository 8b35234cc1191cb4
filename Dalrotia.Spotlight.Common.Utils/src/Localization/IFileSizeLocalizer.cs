namespace Dalrotia.Spotlight.Common.Utils.Localization
{
    /// <summary>
    /// Writes a size in bytes as a number with the translated unit, such as "1.5 KB".
    /// </summary>
    public interface IFileSizeLocalizer
    {
        string ToLocalizedSize(ulong value);
    }
}
