/*
 * Contract that takes a ColorScheme and updates its schema from it.
 */
using Dalrotia.Spotlight.Core.Ui.Resources;

namespace Dalrotia.Spotlight.UI.Common.MainMenu
{
    public interface IFakeColorSchemeProvider
    {
        void UpdateSchema(ColorScheme scheme);
    }
}
