/*
 * Lets the user add folders by dragging paths from the shell onto the folder list. While loaded,
 * the control listens to the main window's DragOver and DragLeave and enables dropping on that
 * window, and unloading undoes both. A file drag anywhere over the window shows the drop zone but
 * refuses the drop, while over the folder list it offers a link. Dropping there hides the zone and
 * hands the paths to the view model, and any failure is logged.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using Serilog;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.ViewModels.DuplicateFileFinder;

namespace Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.Views.DuplicateFileFinder
{
    [Export]
    public partial class DuplicateFileFinderChooseFolders : UserControl
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<DuplicateFileFinderChooseFolders>();

        public DuplicateFileFinderChooseFolders(DuplicateFileFinderChooseFoldersViewModel viewModel)
        {
            this.DataContext = viewModel;
            InitializeComponent();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Without a main window nothing is hooked, and only the folder list handlers respond
            // to drags.
            if (Application.Current?.MainWindow != null)
            {
                Application.Current.MainWindow.DragOver += MainWindow_OnDragOver;
                Application.Current.MainWindow.DragLeave += MainWindow_OnDragLeave;
                Application.Current.MainWindow.AllowDrop = true;
            }
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            if (Application.Current?.MainWindow != null)
            {
                Application.Current.MainWindow.DragOver -= MainWindow_OnDragOver;
                Application.Current.MainWindow.DragLeave -= MainWindow_OnDragLeave;
                // AllowDrop is set to false on unload whatever its value was before loading.
                Application.Current.MainWindow.AllowDrop = false;
            }
        }

        private void MainWindow_OnDragOver(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // The None effect refuses drops outside the list. This handler only sees drags the
                // folder list has not already handled.
                e.Effects = DragDropEffects.None;
                e.Handled = true;
                DropZoneBorder.Visibility = Visibility.Visible;
            }
        }

        private void MainWindow_OnDragLeave(object sender, DragEventArgs e)
        {
            DropZoneBorder.Visibility = Visibility.Hidden;
        }

        private void FolderList_OnDragOver(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // Marking the event handled stops it from bubbling to the main window handler,
                // which would otherwise replace Link with None.
                e.Effects = DragDropEffects.Link;
                e.Handled = true;
                DropZoneBorder.Visibility = Visibility.Visible;
            }
        }

        private void FolderList_OnDrop(object sender, DragEventArgs e)
        {
            // The zone is hidden first, so it disappears even when the data is not a file drop or
            // adding fails.
            DropZoneBorder.Visibility = Visibility.Hidden;

            if (!e.Data.GetDataPresent(DataFormats.FileDrop))
                return;

            try
            {
                // FileDrop data is an array of full paths, and these go to the view model
                // unchanged, whether they are files or folders.
                var files = (string[]) e.Data.GetData(DataFormats.FileDrop);
                ((DuplicateFileFinderChooseFoldersViewModel)DataContext).AddItems(files);
            }
            catch (Exception ex)
            {
                // A failed cast or AddItems error is logged rather than rethrown, so it does not
                // escape the drop handler.
                _logger.Error(ex, "Drop files error: {Message}", ex.Message);
            }
        }
    }
}
