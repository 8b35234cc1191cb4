/*
 * Wraps the WinForms FolderBrowserDialog. With KeepLastPath set and a non-empty SelectedPath, it
 * reopens at that path under the Desktop root; otherwise it starts at My Computer. SelectedPath is
 * overwritten with the dialog's path whatever the result, and only OK returns true.
 */
using System;
using System.Windows.Forms;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Views.Dialogs
{
    [ExportEx(typeof(IFolderBrowserDialog)), TransientReuse]
    public class FolderBrowserDialogService: IFolderBrowserDialog
    {
        public string SelectedPath { get; set; }
        public bool KeepLastPath { get; set; }

        public bool ShowDialog()
        {
            var fbd = new FolderBrowserDialog();
            if (!KeepLastPath || string.IsNullOrEmpty(SelectedPath))
            {
                fbd.RootFolder = Environment.SpecialFolder.MyComputer;
            }
            else
            {
                fbd.RootFolder = Environment.SpecialFolder.Desktop;
                fbd.SelectedPath = SelectedPath;
            }

            var dialogResult = fbd.ShowDialog();
            SelectedPath = fbd.SelectedPath;
            fbd.Dispose();

            return dialogResult == DialogResult.OK;
        }
    }
}
