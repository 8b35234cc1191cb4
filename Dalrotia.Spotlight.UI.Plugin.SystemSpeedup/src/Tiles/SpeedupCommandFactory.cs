/*
 * Builds commands that start the speedup app: each command captures its argument and, when run,
 * passes it on with a language switch.
 */
using System.Threading;
using System.Windows.Input;
using Prism.Commands;

namespace Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.Tiles
{
    internal sealed class SpeedupCommandFactory : ISpeedupCommandFactory
    {
        private readonly ISpeedupApp _speedup;

        public SpeedupCommandFactory(ISpeedupApp speedup) => _speedup = speedup;

        public ICommand Create(string argument)
        {
            return new DelegateCommand(() => OpenUi(argument));
        }

        private void OpenUi(string argument)
        {
            // Read when the command runs, not when it is created, so a tag of "de-DE" with
            // argument "x" starts "x -lang=de-DE".
            var currentCultureTag = Thread.CurrentThread.CurrentUICulture.IetfLanguageTag;
            _speedup.Start(argument + " -lang=" + currentCultureTag);
        }
    }
}
