namespace Dalrotia.Spotlight.UI.Plugin.GameBooster.ViewModels.Settings
{
    using Dalrotia.Spotlight.Plugin.GameBooster.Interface.Response;
    using Prism.Mvvm;

    /// <summary>
    /// A played game in the exclusion picker, with the user's selection.
    /// </summary>
    public class SelectableGameViewModel : BindableBase
    {
        private bool _isSelected;

        public SelectableGameViewModel(Game gameInformation)
        {
            GameInformation = gameInformation;
        }

        public Game GameInformation { get; }

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }
    }
}
