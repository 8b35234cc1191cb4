/*
 * Lets the user add an executable to the web-protection allowed-apps list. The add button opens a
 * file dialog filtered to .exe files and, on OK, passes the chosen full path to the view model's
 * AddAppCommand.
 */
using Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Settings.ProtectionOptions.WebProtection;
using System.Windows;
using System.Windows.Controls;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.Views.Settings.ProtectionOptions.WebProtection
{
    /// <summary>
    /// Interaction logic for AllowedAppsList.xaml
    /// </summary>
    public partial class AllowedAppsList : UserControl
    {
        public AllowedAppsList()
        {
            InitializeComponent();
        }

        private void AddAppButtonClick(object sender, RoutedEventArgs e)
        {
            var dialog = new System.Windows.Forms.OpenFileDialog()
            {
                Filter = "Exe Files (.exe)|*.exe"
            };

            // Cancelling or closing the dialog adds nothing.
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                (DataContext as AllowedAppsViewModel).AddAppCommand.Execute(dialog.FileName);
            }
        }
    }
}
