/*
 * Logo view model that is always visible, with the same close-window command the close button
 * uses.
 */
using Dalrotia.Spotlight.Core.Ui.Commands.CloseWindowCommand;
using Prism.Mvvm;
using System.Windows.Input;

namespace Dalrotia.Spotlight.Core.Ui.TitleBar.Logo
{
    internal sealed class LogoViewModel : BindableBase, ILogoViewModel
    {
        public LogoViewModel(ICloseWindowCommand closeWindowCommand)
        {
            Command = closeWindowCommand;
        }

        public ICommand Command { get; }

        public bool IsVisible => true;
    }
}
