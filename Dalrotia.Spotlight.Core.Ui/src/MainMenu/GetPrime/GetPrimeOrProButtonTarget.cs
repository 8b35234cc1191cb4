/*
 * Button target kinds; the later names are aliases equal to Prime or Pro.
 */
namespace Dalrotia.Spotlight.Core.Ui.MainMenu.GetPrime
{
    public enum GetPrimeOrProButtonTarget
    {
        Prime,
        Pro,
        PrimePage = Prime,
        GetPrime = Prime,
        ProPage = Pro,
        GetPro = Pro
    }
}
