/*
 * Declares the kernel32 SearchPath import for locating files.
 */
namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Driver.Functions.Helpers
{
    using System.Runtime.InteropServices;

    internal static class NativeMethods
    {
        #region Public Methods and Operators

        /// <summary>
        /// Returns the number of characters written, the needed size when the buffer is too small,
        /// or zero on failure, with the cause then available from Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true, BestFitMapping = false)]
        internal static extern uint SearchPath
            (string lpPath, string lpFileName, string lpExtension, int nBufferLength, [MarshalAs(UnmanagedType.LPTStr)] System.Text.StringBuilder lpBuffer, string lpFilePart);

        #endregion Public Methods and Operators
    }
}
