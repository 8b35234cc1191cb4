using System;

namespace Dalrotia.Spotlight.Common.Utils.NativeApi
{
    /// <summary>
    /// The load library flags
    /// </summary>
    [Flags]
    public enum LoadLibraryFlags : uint
    {
        /// <summary>
        /// LoadLibraryEx and LoadLibraryExW try to locate the module in the directory from which the calling executable image is loaded. 
        /// </summary>
        SearchApplicationDirectory = 0x00000200,
        /// <summary>
        /// LoadLibraryEx and LoadLibraryExW try to locate the module in the system directory, for example, Windows/System32.
        /// This is the default mode for LoadLibrary and LoadLibraryW.
        /// </summary>
        SearchSystem32Directory = 0x00000800,
        /// <summary>
        /// LoadLibraryEx and LoadLibraryExW try to locate the module in the directory specified by a previous call to the AddDllDirectory function.
        /// </summary>
        SearchUserSpecifiedDirectory = 0x00000400,
        /// <summary>
        /// You cannot specify this flag in LoadLibraryEx and LoadLibraryExW.
        /// This value is the default if the caller has not previously called the SetDefaultDllDirectories function. 
        /// </summary>
        SearchAlteredPath = 0x00000008,
        /// <summary>
        /// You cannot specify this flag in LoadLibraryEx and LoadLibraryExW.
        /// If a previous call to SetDefaultDllDirectories has been made that specified a set of directories, 
        /// that set is searched instead of the application directory.
        /// Otherwise, this value is the default behavior.
        /// </summary>
        SearchDllDirectory = 0x00000100,
        /// <summary>
        /// LoadLibraryEx and LoadLibraryExW try to locate the module in the directories specified by the flags:
        ///     <see cref="SearchSystem32Directory"/>, <see cref="SearchUserSpecifiedDirectory"/>, and <see cref="SearchApplicationDirectory"/>.
        /// </summary>
        SearchDefaultDirectories = 0x00001000
    }
}
