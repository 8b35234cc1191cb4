/*
 * Immutable holder for IGetPrimeOrProButtonInfo: visibility, non-intrusive flag, icon path,
 * localization id and click target are set once in the constructor and only read afterwards.
 */
namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages
{
    using Core.Ui.MainMenu.GetPrime;

    public class PrimeOrProButtonInfo : IGetPrimeOrProButtonInfo
    {
        /// <summary>
        /// No argument is validated; strings are stored as given, null included.
        /// </summary>
        public PrimeOrProButtonInfo(bool isVisible, bool isNonIntrusive, string iconPath, string locId,
            GetPrimeOrProButtonTarget target)
        {
            IsVisible = isVisible;
            IsNonIntrusive = isNonIntrusive;
            IconPath = iconPath;
            LocId = locId;
            Target = target;
        }

        public string IconPath { get; }

        public bool IsVisible { get; }

        public bool IsNonIntrusive { get; }

        public string LocId { get; }

        public GetPrimeOrProButtonTarget Target { get; }
    }
}
