/*
 * Contract for reading, changing and listing color schemes; the implementation shown raises
 * ColorSchemeChanged with the new scheme only when it differs.
 */
using System;
using System.Collections.Generic;

namespace Dalrotia.Spotlight.UI.Resources.ColorScheme
{
    using ColorScheme = Dalrotia.Spotlight.Common.ProductLabel.Base.ColorScheme;

    public interface IColorSchemeSelector
    {
        event EventHandler<ColorScheme> ColorSchemeChanged;

        ColorScheme ActiveColorScheme { get; set; }

        IEnumerable<ColorScheme> AvailableColorSchemes { get; }

        void Initialize();
    }
}
