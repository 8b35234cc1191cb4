/*
 * Turns a byte count into short text by picking the largest binary unit (steps of 1024) that keeps
 * the number at least 1, then appending the translated unit word.
 */
using Dalrotia.Spotlight.Common.Utils.Localization;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Resources;

[ExportEx(typeof(IFileSizeLocalizer))]
public class FileSizeLocalizer : IFileSizeLocalizer
{
    private const ulong KiloByte = 1024;
    private const ulong MegaByte = KiloByte * 1024;
    private const ulong GigaByte = MegaByte * 1024;
    private const ulong TerraByte = GigaByte * 1024;
    private readonly ITranslationManager _translationManager;

    public FileSizeLocalizer(ITranslationManager translationManager)
    {
        _translationManager = translationManager;
    }

    /// <summary>
    /// The thresholds are tested in ascending order. For example, 1536 fails the byte test and
    /// passes the kilobyte test, giving 1536 / 1024 = 1.5. Any value of one terabyte or more stays
    /// in the terabyte unit.
    /// </summary>
    public string ToLocalizedSize(ulong value)
    {
        if (value < KiloByte) return Translate(value, "UnitSizeByte");

        if (value < MegaByte) return Translate(value / 1024M, "UnitSizeKiloByte");

        if (value < GigaByte) return Translate(value / 1048576M, "UnitSizeMegaByte");

        if (value < TerraByte) return Translate(value / 1073741824M, "UnitSizeGigaByte");

        return Translate(value / 1099511627776M, "UnitSizeTeraByte");
    }

    /// <summary>
    /// The "0.##" format keeps at most two decimals and drops trailing zeros, so 1.50 prints as
    /// 1.5.
    /// </summary>
    private string Translate(decimal value, string key) => $"{value:0.##} {_translationManager.Translate(key)}";
}
