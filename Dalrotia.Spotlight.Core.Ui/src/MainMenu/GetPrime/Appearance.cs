/*
 * Two appearance variants in the GetPrime area: the default and a less intrusive one.
 */
namespace Dalrotia.Spotlight.Core.Ui.MainMenu.GetPrime
{
    internal enum Appearance
    {
        Default,
        LessIntrusive
    }
}
