// Replaces WK.Libraries.BetterFolderBrowserNS.BetterFolderBrowser: the Windows folder picker (common item dialog in folder mode), with multi-select.
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace WK.Libraries.BetterFolderBrowserNS
{
    public class BetterFolderBrowser : Component
    {
        private const uint FosPickFolders = 0x20;
        private const uint FosForceFileSystem = 0x40;
        private const uint FosAllowMultiSelect = 0x200;
        private const uint SigdnFileSysPath = 0x80058000;
        private const int ErrorCancelled = unchecked((int)0x800704C7);

        public string Title { get; set; }

        public bool Multiselect { get; set; }

        /// <summary>
        /// Folder the dialog opens in.
        /// </summary>
        public string RootFolder { get; set; }

        public string SelectedPath { get; private set; }

        public string[] SelectedPaths { get; private set; } = new string[0];

        public DialogResult ShowDialog() => ShowDialog(null);

        public DialogResult ShowDialog(IWin32Window owner)
        {
            var dialog = (IFileOpenDialog)new FileOpenDialog();
            try
            {
                dialog.GetOptions(out var options);
                options |= FosPickFolders | FosForceFileSystem;
                if (Multiselect)
                    options |= FosAllowMultiSelect;
                dialog.SetOptions(options);

                if (!string.IsNullOrEmpty(Title))
                    dialog.SetTitle(Title);

                if (!string.IsNullOrEmpty(RootFolder))
                {
                    var shellItemGuid = typeof(IShellItem).GUID;
                    if (SHCreateItemFromParsingName(RootFolder, IntPtr.Zero, ref shellItemGuid, out var folder) == 0)
                        dialog.SetFolder(folder);
                }

                var hr = dialog.Show(owner?.Handle ?? IntPtr.Zero);
                if (hr == ErrorCancelled)
                    return DialogResult.Cancel;
                Marshal.ThrowExceptionForHR(hr);

                dialog.GetResults(out var results);
                results.GetCount(out var count);
                var paths = new string[count];
                for (uint i = 0; i < count; i++)
                {
                    results.GetItemAt(i, out var item);
                    item.GetDisplayName(SigdnFileSysPath, out var path);
                    paths[i] = path;
                }

                SelectedPaths = paths;
                SelectedPath = paths.Length > 0 ? paths[0] : null;
                return DialogResult.OK;
            }
            finally
            {
                Marshal.ReleaseComObject(dialog);
            }
        }

        [DllImport("shell32.dll", CharSet = CharSet.Unicode, PreserveSig = true)]
        private static extern int SHCreateItemFromParsingName(string path, IntPtr bindContext, ref Guid riid, out IShellItem item);

        [ComImport, Guid("DC1C5A9C-E88A-4dde-A5A1-60F82A20AEF7")]
        private class FileOpenDialog
        {
        }

        [ComImport, Guid("d57c7288-d4ad-4768-be02-9d969532d960"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IFileOpenDialog
        {
            [PreserveSig] int Show(IntPtr parent);
            void SetFileTypes(uint count, IntPtr filterSpecs);
            void SetFileTypeIndex(uint index);
            void GetFileTypeIndex(out uint index);
            void Advise(IntPtr events, out uint cookie);
            void Unadvise(uint cookie);
            void SetOptions(uint options);
            void GetOptions(out uint options);
            void SetDefaultFolder(IShellItem item);
            void SetFolder(IShellItem item);
            void GetFolder(out IShellItem item);
            void GetCurrentSelection(out IShellItem item);
            void SetFileName([MarshalAs(UnmanagedType.LPWStr)] string name);
            void GetFileName([MarshalAs(UnmanagedType.LPWStr)] out string name);
            void SetTitle([MarshalAs(UnmanagedType.LPWStr)] string title);
            void SetOkButtonLabel([MarshalAs(UnmanagedType.LPWStr)] string text);
            void SetFileNameLabel([MarshalAs(UnmanagedType.LPWStr)] string label);
            void GetResult(out IShellItem item);
            void AddPlace(IShellItem item, int placement);
            void SetDefaultExtension([MarshalAs(UnmanagedType.LPWStr)] string extension);
            void Close(int hr);
            void SetClientGuid(ref Guid guid);
            void ClearClientData();
            void SetFilter(IntPtr filter);
            void GetResults(out IShellItemArray items);
            void GetSelectedItems(out IShellItemArray items);
        }

        [ComImport, Guid("43826D1E-E718-42EE-BC55-A1E261C37BFE"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IShellItem
        {
            void BindToHandler(IntPtr bindContext, ref Guid handler, ref Guid riid, out IntPtr result);
            void GetParent(out IShellItem parent);
            void GetDisplayName(uint sigdn, [MarshalAs(UnmanagedType.LPWStr)] out string name);
            void GetAttributes(uint mask, out uint attributes);
            void Compare(IShellItem item, uint hint, out int order);
        }

        [ComImport, Guid("B63EA76D-1F85-456F-A19C-48159EFA858B"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IShellItemArray
        {
            void BindToHandler(IntPtr bindContext, ref Guid handler, ref Guid riid, out IntPtr result);
            void GetPropertyStore(int flags, ref Guid riid, out IntPtr store);
            void GetPropertyDescriptionList(IntPtr keyType, ref Guid riid, out IntPtr list);
            void GetAttributes(int attributeFlags, uint mask, out uint attributes);
            void GetCount(out uint count);
            void GetItemAt(uint index, out IShellItem item);
            void EnumItems(out IntPtr enumShellItems);
        }
    }
}

namespace WK.Libraries.BetterFolderBrowserNS.Helpers
{
    /// <summary>
    /// A window handle as an owner for WinForms dialogs.
    /// </summary>
    public class WindowWrapper : IWin32Window
    {
        public WindowWrapper(IntPtr handle)
        {
            Handle = handle;
        }

        public IntPtr Handle { get; }
    }
}
