/*
 * Shows a folder picker from the BetterFolderBrowser library and copies the chosen paths back into
 * FolderPaths and FolderPath. The caller sets Title, MultiSelect and RootFolder, calls ShowDialog,
 * then reads the path properties. When a WPF main window exists, its handle is passed as the
 * dialog's owner. An exception thrown inside ShowDialog is logged and reported as false.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.Resources;
using DryIocAttributes;
using Serilog;
using WK.Libraries.BetterFolderBrowserNS;
using WK.Libraries.BetterFolderBrowserNS.Helpers;

namespace Dalrotia.Spotlight.UI.Views.Dialogs
{
    [ExportEx(typeof(IFolderBrowserDialogEx)), TransientReuse]
    public class FolderBrowserDialogExService : IFolderBrowserDialogEx
    {
        private readonly IEnvironment _environment;
        private readonly ILogger _logger = LoggerFactory.GetLogger<FolderBrowserDialogExService>();

        public FolderBrowserDialogExService(IEnvironment environment)
        {
            _environment = environment;
        }

        #region IFolderBrowserDialog implementation

        public bool ShowDialog()
        {
            try
            {
                using (var folderDialog = new BetterFolderBrowser())
                {
                    // Only a null Title falls back to the translated default title; an empty
                    // string is passed through unchanged.
                    folderDialog.Title = Title ??
                                         TranslationManager.Instance.Translate("BrowseFolderDialogTitle");
                    folderDialog.Multiselect = MultiSelect;
                    // A null, empty or whitespace-only RootFolder falls back to the user's
                    // Personal (Documents) folder, which comes from the injected environment.
                    folderDialog.RootFolder = !string.IsNullOrWhiteSpace(RootFolder)
                                                  ? RootFolder
                                                  : _environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
                    try
                    {
                        System.Windows.Forms.DialogResult result;
                        // With a main window, its native handle is wrapped and passed to
                        // ShowDialog as the owner; without one, the dialog is shown with no owner.
                        if (Application.Current?.MainWindow != null)
                        {
                            var window = new WindowWrapper(new WindowInteropHelper(Application.Current.MainWindow).Handle);
                            result = folderDialog.ShowDialog(window);
                        }
                        else
                        {
                            result = folderDialog.ShowDialog();
                        }
                        // Both OK and Yes count as a confirmed selection; any other result returns
                        // false.
                        return (result == System.Windows.Forms.DialogResult.OK || result == System.Windows.Forms.DialogResult.Yes);
                    }
                    finally
                    {
                        // The finally block copies the dialog's selection even on cancel or when
                        // ShowDialog throws, so the earlier path values are always replaced.
                        FolderPaths = folderDialog.SelectedPaths;
                        FolderPath = folderDialog.SelectedPath;
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Unable to show better folder dialog: {Message}", ex.Message);
            }

            // This line is reached only after an exception has been caught and logged.
            return false;
        }

        public string Title { get; set; }
        public bool MultiSelect { get; set; }
        public string[] FolderPaths { get; set; }
        public string FolderPath { get; set; }
        public string RootFolder { get; set; }

        #endregion
    }
}
