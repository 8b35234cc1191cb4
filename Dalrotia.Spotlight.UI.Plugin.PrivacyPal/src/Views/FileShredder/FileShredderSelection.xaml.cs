/*
 * Code-behind for the file shredder selection view, letting the user drag files from outside onto
 * a list to queue them. While the view is loaded it hooks drag events on the application's main
 * window: files dragged over the window reveal a drop zone but are refused there, and only the
 * list itself accepts them with a link effect. A drop adds each new path through the injected
 * factory, skipping paths already listed, compared without regard to case. Unloading removes the
 * hooks and turns off dropping on the main window again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.UI.Plugin.PrivacyPal.ViewModels.FileShredder;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.UI.Plugin.PrivacyPal.Views.FileShredder
{
    [ExportEx]
    public partial class FileShredderSelection
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<FileShredderSelection>();

        private readonly IShredderItemFactory _shredderItemFactory;

        public FileShredderSelection(FileShredderSelectionViewModel viewModel, IShredderItemFactory shredderItemFactory)
        {
            _shredderItemFactory = shredderItemFactory;
            // The view model is assigned before InitializeComponent so the bindings created during
            // initialisation already have their data context.
            DataContext = viewModel;
            InitializeComponent();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (Application.Current?.MainWindow != null)
            {
                // The handlers are detached in OnUnloaded, so the main window stops reacting once
                // this view is gone.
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
                Application.Current.MainWindow.AllowDrop = false;
            }
        }

        private void MainWindow_OnDragOver(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // None refuses a drop on the window at large; the drop zone is shown only to guide
                // the user toward the list.
                e.Effects = DragDropEffects.None;
                e.Handled = true;
                DropZoneBorder.Visibility = Visibility.Visible;
            }
        }

        private void MainWindow_OnDragLeave(object sender, DragEventArgs e)
        {
            DropZoneBorder.Visibility = Visibility.Collapsed;
        }

        private void ListShredItems_OnDragOver(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effects = DragDropEffects.Link;
                e.Handled = true;
                DropZoneBorder.Visibility = Visibility.Visible;
            }
        }

        private void ListShredItems_OnDrop(object sender, DragEventArgs e)
        {
            DropZoneBorder.Visibility = Visibility.Collapsed;
            if (!e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                return;
            }

            try
            {
                // Items are added straight to the list's source collection, so it must implement
                // IList of ShredderItem; if it does not, the cast throws and the error is logged
                // below.
                IList<ShredderItem> items = (IList<ShredderItem>)ListShredItems.ItemsSource;
                string[] droppedFiles = (string[])e.Data.GetData(DataFormats.FileDrop);
                foreach (string file in droppedFiles)
                {
                    // Checked against the growing list, so a path dropped twice in one drag is
                    // added once; for example, with C:\A.txt listed, dropping c:\a.txt and
                    // C:\B.txt adds only B.
                    if (items.All(item => !string.Equals(item.Path, file, StringComparison.OrdinalIgnoreCase)))
                    {
                        ShredderItem item = _shredderItemFactory.Create(file);
                        items.Add(item);
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Drop files error: {Message}", ex.Message);
            }
        }
    }
}
