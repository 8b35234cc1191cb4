/*
 * Two size modes in the GetPrime area: normal and small.
 */
namespace Dalrotia.Spotlight.Core.Ui.MainMenu.GetPrime
{
    internal enum Mode
    {
        Normal,
        Small
    }
}
