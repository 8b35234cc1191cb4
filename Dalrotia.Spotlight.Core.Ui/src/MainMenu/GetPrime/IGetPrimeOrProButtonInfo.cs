/*
 * Describes a button's icon, visibility, intrusiveness, text id and target, and a provider that
 * picks that description from a status value.
 */
using Dalrotia.Spotlight.Common.Interface.Response;

namespace Dalrotia.Spotlight.Core.Ui.MainMenu.GetPrime
{
    public interface IGetPrimeOrProButtonInfo
    {
        string IconPath { get; }
        bool IsVisible { get; }
        bool IsNonIntrusive { get; }
        string LocId { get; }
        GetPrimeOrProButtonTarget Target { get; }
    }

    public interface IGetPrimeOrProButtonInfoProvider
    {
        IGetPrimeOrProButtonInfo GetButtonInfo(StatusType status);
    }
}
