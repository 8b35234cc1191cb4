/*
 * Driver list view with three bindable properties: a pro-user flag and a reboot flag, both
 * defaulting to false, and a per-item update command. When its size changes, it resizes its grid
 * columns to fill the available width.
 */
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.UI.Styles.Controls;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.DriverUpdater.Views
{
    public partial class DriverList : ListView
    {
        public static readonly DependencyProperty IsProUserProperty = DependencyProperty.Register(
            "IsProUser",
            typeof(bool),
            typeof(DriverList),
            new PropertyMetadata(false));

        public bool IsProUser
        {
            get => (bool)GetValue(IsProUserProperty);
            set => SetValue(IsProUserProperty, value);
        }

        public static readonly DependencyProperty IsRebootRequiredProperty = DependencyProperty.Register(
            "IsRebootRequired",
            typeof(bool),
            typeof(DriverList),
            new PropertyMetadata(false));

        public bool IsRebootRequired
        {
            get => (bool)GetValue(IsRebootRequiredProperty);
            set => SetValue(IsRebootRequiredProperty, value);
        }

        /// <summary>
        /// Registered with empty metadata, so the command is null until a binding or caller sets
        /// it.
        /// </summary>
        public static readonly DependencyProperty UpdateSingleCommandProperty = DependencyProperty.Register(
            "UpdateSingleCommand",
            typeof(ICommand),
            typeof(DriverList),
            new PropertyMetadata());

        public ICommand UpdateSingleCommand
        {
            get => (ICommand)GetValue(UpdateSingleCommandProperty);
            set => SetValue(UpdateSingleCommandProperty, value);
        }

        public DriverList()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns early unless the sender is a ListView whose View is a GridView. The width left
        /// after the scrollbar, a 20-pixel margin and every non-stretch column is split among the
        /// columns marked Stretch. For example, with a width of 800, a 17-pixel scrollbar, fixed
        /// columns of 200 and 100 and two stretch columns, 800-17-20-300 = 463, so each stretch
        /// column gets 231.5.
        /// </summary>
        private void ListView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (!(sender is ListView listView))
                return;
            if (!(listView.View is GridView gridView))
                return;

            double tmpWidth = ((ListView) sender).ActualWidth - SystemParameters.VerticalScrollBarWidth - 20;

            int tmpNanCount = 0;
            foreach (var column in gridView.Columns)
            {
                if (column is GridViewColumnEx gridViewColumnEx &&
                    gridViewColumnEx.Stretch)
                    tmpNanCount++;
                else
                    tmpWidth -= column.ActualWidth;
            }

            if (tmpNanCount < 1)
            {
                // With no stretch column, the leftover width is spread over all columns. Any
                // exception raised while setting those widths is swallowed, so the handler never
                // throws from this branch.
                try
                {
                    double colWidth = tmpWidth / gridView.Columns.Count;

                    gridView.Columns.ForEach(col => col.Width = colWidth);
                }
                catch
                {
                    // ignored
                }
            }
            else
            {
                double colWidth = tmpWidth / tmpNanCount;

                var columns = gridView.Columns.OfType<GridViewColumnEx>().Where(col => col.Stretch);

                columns.ForEach(col => col.Width = colWidth);
            }
        }
    }
}
