using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Interface.Issues.Details;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels;

namespace Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.ViewModels.Optimizer
{
    /// <summary>
    /// ModernFlow 'Startup' cell data binding class
    /// </summary>
    public class StartupIssuesCellViewModel : CellViewModel
    {
        /// <summary>
        /// Icon for the cell
        /// </summary>
        public byte[] Icon { get; set; }

        /// <summary>
        /// The app name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Translated current startup state
        /// </summary>
        public string Text1 { get; set; }

        /// <summary>
        /// Translated new startup state
        /// </summary>
        public string Text2 { get; private set; }

        /// <summary>
        /// Constructing
        /// </summary>
        /// <param name="issueDetail">The actual issue data</param>
        public StartupIssuesCellViewModel(StartupEntriesIssueDetail issueDetail) : base(issueDetail, IssueType.StartupIssues)
        {
            Icon = StringToImage(issueDetail.Icon);
            Name = issueDetail.Name;
            // The keys are formed from the enum names, so every start mode needs its own
            // StartupState_ text.
            Text1 = Translation.Translate($"StartupState_{issueDetail.CurrentStartMode.ToString()}");
            Text2 = Translation.Translate($"StartupState_{issueDetail.NewStartMode.ToString()}");
        }

        /// <summary>
        /// Starts unchecked; the constructor does not set it.
        /// </summary>
        private bool _isChecked;

        /// <summary>
        /// State may change per UI
        /// </summary>
        public bool IsChecked
        {
            get => _isChecked;

            set
            {
                // Every set, even one to the same value, informs the startup details page. No
                // property change is raised here.
                _isChecked = value;
                ViewModel.GetViewModel<OptimizerResultDetailsStartupViewModel>().CellIsCheckedChanged(this);
            }
        }
    }
}
