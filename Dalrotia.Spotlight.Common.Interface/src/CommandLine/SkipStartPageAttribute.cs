/*
 * Marker attribute for fields; it carries no data, so only its presence matters.
 */
using System;

namespace Dalrotia.Spotlight.Common.Interface.CommandLine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SkipStartPageAttribute : Attribute
    {
        public SkipStartPageAttribute()
        {
        }
    }
}
