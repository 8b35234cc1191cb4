/*
 * Keeps two groups of checkboxes in a parent-and-children relation and saves the choices through
 * the injected view model. Clicking a parent (cbPrivacy or cbApplication) pushes its state down to
 * its children in CheckBoxGroup_Click, while clicking a child recomputes its parent in
 * CheckBox_Click as checked, unchecked or indeterminate (null). Both handlers call
 * SaveThreatCategories only when the view model reports no last-known-good restore in progress, so
 * clicks handled during a restore trigger no save.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using System.Windows;
using DryIocAttributes;
using Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Settings.ProtectionOptions.ThreatCategoriesSettings;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.Views.Settings.ProtectionOptions.ThreatCategoriesSettings
{
    /// <summary>
    /// Interaction logic for ThreatCategoriesSettings.xaml
    /// </summary>
    [Export]
    [Reuse(ReuseType.Transient)]
    public partial class ThreatCategoriesSettings : UserControl
    {
        /// <summary>
        /// Held so the click handlers can read the restore flag and trigger saves.
        /// </summary>
        private readonly ThreatCategoriesSettingsViewModel _viewModel;

        public ThreatCategoriesSettings(ThreatCategoriesSettingsViewModel viewModel)
        {
            DataContext = viewModel;
            _viewModel = viewModel;
            InitializeComponent();
        }

        /// <summary>
        /// Checkbox group click event
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">Event Args</param>
        private void CheckBoxGroup_Click(object sender, RoutedEventArgs e)
        {
            // Only cbPrivacy is matched by name; any other sender is handled as the
            // unwanted-applications parent.
            if (((CheckBox)sender).Name == "cbPrivacy")
            {
                if (cbPrivacy.IsChecked == null)
                {
                    // A parent left indeterminate by the click is forced to unchecked and its
                    // group cleared, so a direct click never leaves the parent mixed.
                    cbPrivacy.IsChecked = false;
                    cbBackdoor.IsChecked = false;
                    cbDoubleExtension.IsChecked = false;
                    cbPhishing.IsChecked = false;
                    cbSecurity.IsChecked = false;
                    cbFraudulent.IsChecked = false;
                }
                else if (cbPrivacy.IsChecked == true)
                {
                    // Setting IsChecked in code raises no Click event, so these assignments do not
                    // re-enter CheckBox_Click.
                    cbBackdoor.IsChecked = true;
                    cbDoubleExtension.IsChecked = true;
                    cbPhishing.IsChecked = true;
                    cbSecurity.IsChecked = true;
                    cbFraudulent.IsChecked = true;
                }
                else
                {
                    cbBackdoor.IsChecked = false;
                    cbDoubleExtension.IsChecked = false;
                    cbPhishing.IsChecked = false;
                    cbSecurity.IsChecked = false;
                    cbFraudulent.IsChecked = false;
                }
            }
            else
            {
                // Unwanted applications group checkbox event handling
                if (cbApplication.IsChecked == null)
                {
                    cbApplication.IsChecked = false;
                    cbGames.IsChecked = false;
                    cbJokes.IsChecked = false;
                    cbDialer.IsChecked = false;
                    cbOthers.IsChecked = false;
                }
                else if (cbApplication.IsChecked == true)
                {
                    cbGames.IsChecked = true;
                    cbJokes.IsChecked = true;
                    cbDialer.IsChecked = true;
                    cbOthers.IsChecked = true;
                }
                else
                {
                    cbGames.IsChecked = false;
                    cbJokes.IsChecked = false;
                    cbDialer.IsChecked = false;
                    cbOthers.IsChecked = false;
                }
            }

            // Runs after the children are updated, so the save sees the new group state.
            if (!_viewModel.RestoreLastKnownGoodConfigurationInProgress)
            {
                _viewModel.SaveThreatCategories();
            }
        }

        /// <summary>
        /// Checkbox click event
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">Event Args</param>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            // Unlike the group handler, the save here happens before the parent's three-way value
            // is recomputed below.
            if (!_viewModel.RestoreLastKnownGoodConfigurationInProgress)
            {
                _viewModel.SaveThreatCategories();
            }

            // A sender named cbUnwantedApplications gets no parent update.
            if (((CheckBox)sender).Name != "cbUnwantedApplications")
            {
                // The five privacy children; any other child name falls through to the application
                // group.
                if (((CheckBox)sender).Name == "cbBackdoor" || ((CheckBox)sender).Name == "cbDoubleExtension" || ((CheckBox)sender).Name == "cbPhishing" || ((CheckBox)sender).Name == "cbSecurity" || ((CheckBox)sender).Name == "cbFraudulent")
                {
                    // The ?. checks make a missing child count as not checked, since null == true
                    // is false and null != true is true.
                    if (cbBackdoor?.IsChecked == true && cbDoubleExtension?.IsChecked == true && cbPhishing?.IsChecked == true)
                    {
                        if (cbSecurity?.IsChecked == true && cbFraudulent?.IsChecked == true)
                        {
                            cbPrivacy.IsChecked = true;
                            return;
                        }
                    }

                    // Example: with only cbBackdoor checked, both the all-checked and none-checked
                    // tests fail, so cbPrivacy becomes null.
                    if (cbBackdoor?.IsChecked != true && cbDoubleExtension?.IsChecked != true && cbPhishing?.IsChecked != true && cbSecurity?.IsChecked != true && cbFraudulent?.IsChecked != true)
                    {
                        cbPrivacy.IsChecked = false;
                        return;
                    }

                    cbPrivacy.IsChecked = null;
                }
                else
                {
                    // Same three-way rule for the four application children: all checked gives
                    // true, none gives false, anything else null.
                    if (cbGames?.IsChecked == true && cbJokes?.IsChecked == true && cbDialer?.IsChecked == true && cbOthers?.IsChecked == true)
                    {
                        cbApplication.IsChecked = true;
                        return;
                    }

                    if (cbGames?.IsChecked != true && cbJokes?.IsChecked != true && cbDialer?.IsChecked != true && cbOthers?.IsChecked != true)
                    {
                        cbApplication.IsChecked = false;
                        return;
                    }

                    cbApplication.IsChecked = null;
                }
            }
        }
    }
}
