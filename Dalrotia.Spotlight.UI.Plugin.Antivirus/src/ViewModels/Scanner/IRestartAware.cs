/*
 * Contract exposing one read-only flag, IsRestartRequired.
 */
namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Scanner
{
    interface IRestartAware
    {
        bool IsRestartRequired { get; }
    }
}
