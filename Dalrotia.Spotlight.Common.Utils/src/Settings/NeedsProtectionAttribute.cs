/*
 * Marker attribute for fields only; it carries no data.
 */
using System;

namespace Dalrotia.Spotlight.Common.Utils.Settings
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class NeedsProtectionAttribute : Attribute
    {
    }
}
