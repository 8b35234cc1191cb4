/*
 * Model behind the GetPrime area: reactive flags for paid and non-prime licenses, plus a command.
 */
using System.Windows.Input;
using Dalrotia.Spotlight.Core.Reactive;

namespace Dalrotia.Spotlight.Core.Ui.MainMenu.GetPrime
{
    internal interface IGetPrimeModel
    {
        IReactiveProperty<bool> IsPaidLicenseProperty { get; }
        IReactiveProperty<bool> IsNonPrimeLicenseProperty { get; }
        ICommand Command { get; }
    }
}
