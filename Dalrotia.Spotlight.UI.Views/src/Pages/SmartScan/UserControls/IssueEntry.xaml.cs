using Dalrotia.Spotlight.UI.ViewModels.ViewModels.SmartScanFindings;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Dalrotia.Spotlight.UI.Views.Pages.SmartScan.UserControls
{
    /// <summary>
    ///     A control that displays the issue.
    /// </summary>
    public partial class IssueEntry
    {
        /// <summary>
        ///     A control that displays the issue.
        /// </summary>
        public IssueEntry()
        {
            // The inner content binds to this control itself, so XAML can reach Entry without
            // overriding the DataContext that the parent sets on the control.
            InitializeComponent();
            (Content as FrameworkElement).DataContext = this;
        }

        /// <summary>
        ///     Gets or sets an issue entry.
        /// </summary>
        public FindingViewModelBase Entry
        {
            get { return (FindingViewModelBase)GetValue(EntryProperty); }
            set { SetValue(EntryProperty, value); }
        }

        /// <summary>
        ///     The <see cref="Entry" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty EntryProperty =
        DependencyProperty.Register("Entry", typeof(FindingViewModelBase), typeof(IssueEntry));
    }
}
