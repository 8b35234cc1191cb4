/*
 * Declares conversion of a CultureInfo into a language tag string.
 */
using System;
using System.Globalization;

namespace Dalrotia.Spotlight.Common.Messaging
{
    public interface ILanguageConverter
    {
        String ToLanguageTag(CultureInfo language);
    }
}
