/*
 * Pairs a singular and a plural translation key, and resolves either form to the right one for a
 * count. The shared Instance builds a lookup in which both keys of each pair point to the same
 * pair object. As a result, callers can pass either the singular or the plural key and still get
 * the correct variant back.
 */
using System.Collections.Generic;

namespace Dalrotia.Spotlight.UI.Resources;

public class PluralizableKey
{
    public PluralizableKey(string singleItemKey, string multipleItemsKey)
    {
        SingleItemKey = singleItemKey;
        MultipleItemsKey = multipleItemsKey;
    }

    public string SingleItemKey { get; }

    public string MultipleItemsKey { get; }
}

public class PluralMapping
{
    public static readonly PluralMapping Instance = new(new[]
    {
        new PluralizableKey("DriverUpdaterResultInformationSingle",
            "DriverUpdaterResultInformation"),
        new PluralizableKey("DriverUpdaterFailedSingle", "DriverUpdaterXFailed"),
        new PluralizableKey("TimeSpanSecond1", "TimeSpanSecondMore"),
        new PluralizableKey("TimeSpanMinute1", "TimeSpanMinuteMore"),
        new PluralizableKey("TimeSpanHour1", "TimeSpanHourMore"),
        new PluralizableKey("SWUScanResultOverviewOutdatedTitle1",
            "SWUScanResultOverviewOutdatedTitleMany"),
        new PluralizableKey("SmartScanResultOutdatedAppsTitle1",
            "SmartScanResultOutdatedAppsTitle"),
        new PluralizableKey("ActiveScansOneItemScannedText", "ActiveScansItemsScannedText"),
        new PluralizableKey("ActiveScansOneThreatFoundText", "ActiveScansThreatsFoundText"),
        new PluralizableKey("AvScansIntroOneScanInScanOverview",
            "AvScansIntroMoreScansInScanOverview"),
        new PluralizableKey("LansazoSmartScanOneMalwareIssueTitle",
            "LansazoSmartScanMalwareIssuesTitle")
    });

    private readonly IDictionary<string, PluralizableKey> _mappings =
        new Dictionary<string, PluralizableKey>();

    private PluralMapping(IEnumerable<PluralizableKey> pluralizableKeys)
    {
        foreach (var key in pluralizableKeys)
        {
            // Both keys are indexed, and the indexer overwrites on a repeat, so a key that appears
            // in two pairs resolves to whichever pair came last.
            _mappings[key.SingleItemKey] = key;
            _mappings[key.MultipleItemsKey] = key;
        }
    }

    /// <summary>
    /// Null keys and keys that are in no pair are returned unchanged. Only a count of exactly 1
    /// selects the singular key; 0 and negative counts get the plural key. For example,
    /// ("TimeSpanMinute1", 3) returns "TimeSpanMinuteMore".
    /// </summary>
    public string GetPluralizedKey(string key, long count)
    {
        if (key is null || !_mappings.TryGetValue(key, out var pluralizableKey)) return key;

        return count == 1 ? pluralizableKey.SingleItemKey : pluralizableKey.MultipleItemsKey;
    }
}
