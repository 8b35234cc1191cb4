/*
 * Lists the parts of a rule, from category and location to on/off values, levels, OS versions and
 * flags.
 */
using System;

namespace Dalrotia.Spotlight.Service.Plugin.PrivacyPal.PrivacyProfile
{
    public enum RulePart
    {
        Category,
        SubCategory,
        RuleId,
        Location,
        Path,
        Name,
        OffValue,
        OnValue,
        ValueType,
        LightLevel,
        StandardLevel,
        OsVersions,
        CommonOptionId,
        Flags
    }
}
