/*
 * A delegate command that starts the given app with a fixed argument string. The argument check
 * runs on each execution, not at construction.
 */
using Dalrotia.Common.Guards;
using Prism.Commands;

namespace Dalrotia.Spotlight.UI.Plugin.PrivacyPal.Tiles
{
    internal class PrivacyPalCommand:DelegateCommand, IPrivacyPalCommand
    {
        public PrivacyPalCommand(IPrivacyPalApp privacyPal, string arguments) : base(() => privacyPal.Start(Guard.NotNullOrWhitespace(arguments, nameof(arguments))))
        {
        }
    }
}
