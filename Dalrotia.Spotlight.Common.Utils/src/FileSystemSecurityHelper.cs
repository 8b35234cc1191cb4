/*
 * Checks and tightens Windows file-system security for files and directories. SecurePath deletes a
 * directory whose final path, from Win32 GetFinalPathNameByHandle, differs from the given path,
 * and deletes files in it that carry the reparse-point attribute or have more than one name (link
 * count from CreateFile and GetFileInformationByHandle); IsActualFileName combines all three
 * tests. RestrictAcl and CreateProtectedDirectorySecurity share ResetToAllowedSidsOnly, which
 * drops inheritance and existing rules and leaves full control for Administrators and LocalSystem
 * plus read-and-execute for everyone. GrantReadWriteAccess merges read/write rights for one
 * account into its existing rule. HasAccess evaluates an identity's rules: explicit deny first,
 * then explicit allow, then inherited rules.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Microsoft.Win32.SafeHandles;
using Serilog;

namespace Dalrotia.Spotlight.Common.Utils
{
    /// <summary>
    /// Helper methods to work with file system security
    /// </summary>
    public static class FileSystemSecurityHelper
    {
        /// <summary>
        /// Win32 backup-semantics flag, passed as CreateFile's flags in GetRealPath so that a
        /// handle can be opened on a directory as well as a file.
        /// </summary>
        private const FileAttributes BackupSemantics = (FileAttributes)0x02000000;

        /// <summary>
        /// Shared logger for warnings from GetRealPath and errors from the ACL methods.
        /// </summary>
        private static readonly ILogger Logger = Common.Utils.Logging.LoggerFactory.GetLogger(typeof(FileSystemSecurityHelper), Component.Default);
        /// <summary>
        /// SIDs that ResetToAllowedSidsOnly gives full control; each is translated to an account
        /// name when its rule is built.
        /// </summary>
        private static readonly WellKnownSidType[] AllowedSids =
        {
            WellKnownSidType.BuiltinAdministratorsSid, WellKnownSidType.LocalSystemSid
        };

        #region Public methods

        /// <summary>
        /// Secures path by checking its parent directory and deleting suspicious entries: 
        /// hard links, symbolic links, hard link-like file references
        /// </summary>
        /// <param name="path">Path to existing directory</param>
        /// <param name="searchPattern">Optional file search pattern</param>
        public static void SecurePath(string path, string searchPattern = null)
        {
            // A missing path or a file path is left alone; only existing directories are checked.
            if (!Directory.Exists(path))
            {
                return;
            }

            // A directory whose resolved path differs from the given one, ignoring case and
            // trailing backslashes, is treated as a link or reference. GetRealPath returns its
            // input on failure, so an unresolvable path compares equal and counts as genuine.
            // Example: if C:\Work is a junction to D:\Store, GetRealPath yields D:\Store and
            // C:\Work is deleted.
            if (!GetRealPath(path).TrimEnd('\\').Equals(path.TrimEnd('\\'), StringComparison.InvariantCultureIgnoreCase))
            {
                // directory itself is either link or reference: delete it
                DeleteFileOrDirectory(path);

                return;
            }

            // check all files
            foreach (string fileName in Directory.GetFiles(path, searchPattern ?? "*.*", SearchOption.TopDirectoryOnly))
            {
                // Only files directly in the directory are tested; subdirectories and their
                // contents are not. A file that is a reparse point or has more than one name is
                // removed, and a failed delete is silently ignored.
                if (IsSymbolicLink(fileName) || IsHardLink(fileName))
                {
                    // delete it
                    DeleteFileOrDirectory(fileName);
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether a file is a symbolic link or Junction point.
        /// </summary>
        /// <param name="fileName">File name</param>
        /// <returns><c>true</c> if link, <c>false</c> if file is not a link or we can't determine it</returns>
        public static bool IsSymbolicLink(string fileName)
        {
            try
            {
                // File.Exists is false for directories, so a directory junction or directory
                // symlink passed here reports false.
                if (!File.Exists(fileName))
                {
                    return false;
                }

                var fileInfo = new FileInfo(fileName);

                // This flags every reparse point, since symbolic links, junctions and other
                // reparse points all carry this attribute.
                return fileInfo.Attributes.HasFlag(FileAttributes.ReparsePoint);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Gets a value indicating whether a file is a hard link
        /// </summary>
        /// <param name="fileName">File name</param>
        /// <returns><c>true</c> if link, <c>false</c> if file is not a link or we can't determine it</returns>
        public static bool IsHardLink(string fileName)
        {
            try
            {
                // As in IsSymbolicLink, directories report false, and every failure below is
                // caught and turned into false.
                if (!File.Exists(fileName))
                {
                    return false;
                }

                // See: https://docs.microsoft.com/en-us/windows/win32/api/fileapi/nf-fileapi-createfilea
                using (var fileHandle = CreateFile(
                  fileName,
                  FileAccess.Read,
                  FileShare.ReadWrite,
                  IntPtr.Zero,
                  FileMode.Open,
                  0,
                  IntPtr.Zero))
                {
                    if (fileHandle.IsInvalid)
                    {
                        // Raises the last Win32 error as an exception, which the catch below
                        // converts to false.
                        Marshal.ThrowExceptionForHR(Marshal.GetHRForLastWin32Error());
                    }

                    // See: http://msdn.microsoft.com/en-us/library/aa364952(VS.85).aspx
                    if (!GetFileInformationByHandle(fileHandle, out var fileInfo))
                    {
                        throw new IOException("GetFileInformationByHandle has failed on " + fileName);
                    }

                    // The count covers every name of the file, so each name reports true: a file
                    // with one extra hard link has a count of 2 under both names.
                    return fileInfo.NumberOfLinks > 1;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Gets the final path of a file or directory with links resolved
        /// </summary>
        /// <param name="path">Path to file or directory</param>
        /// <returns>Resolved path, or the given path if it can't be resolved</returns>
        public static string GetRealPath(string path)
        {
            // Null or blank input is logged and returned unchanged, like the failure result
            // further down.
            if (string.IsNullOrWhiteSpace(path))
            {
                Logger.Warning("Path must not be null or whitespace");

                return path;
            }

            try
            {
                // A missing path is turned into an exception so that it goes through the same
                // logged, return-the-input handling as any other failure.
                if (!Directory.Exists(path) && !File.Exists(path))
                {
                    throw new IOException("Path not found");
                }

                // See: https://docs.microsoft.com/en-us/windows/win32/api/fileapi/nf-fileapi-createfilea
                using (var fileHandle = CreateFile(
                    new DirectoryInfo(path).FullName,
                    0,
                    FileShare.Write,
                    IntPtr.Zero,
                    FileMode.Open,
                    BackupSemantics,
                    IntPtr.Zero))
                {
                    // The handle is opened with no data access, which is enough to query the final
                    // path. DirectoryInfo.FullName only makes the path absolute and works for
                    // files too.
                    if (fileHandle.IsInvalid)
                    {
                        Marshal.ThrowExceptionForHR(Marshal.GetHRForLastWin32Error());
                    }

                    // See: https://msdn.microsoft.com/en-us/library/windows/desktop/aa364962(v=vs.85).aspx
                    var buffer = new StringBuilder(512);
                    // The first attempt uses a 512-character buffer; flags 0 asks for the
                    // normalized path with a drive letter. On success the return is the length
                    // without the terminator, and 0 signals an error.
                    var size = GetFinalPathNameByHandle(fileHandle.DangerousGetHandle(), buffer, buffer.Capacity, 0);

                    if (size == 0)
                    {
                        Marshal.ThrowExceptionForHR(Marshal.GetHRForLastWin32Error());
                    }

                    // The remarks section of GetFinalPathNameByHandle mentions the return being prefixed with "\\?\"
                    // More information about "\\?\" here -> https://msdn.microsoft.com/en-us/library/aa365247(v=VS.85).aspx
                    if (size >= buffer.Capacity)
                    {
                        // When the buffer is too small, the return is the size needed including
                        // the terminator, so the buffer is reallocated and the call repeated.
                        // Example: a 600-character path first returns 601, the new buffer holds
                        // 602, and the second call returns 600.
                        buffer = new StringBuilder(size + 1);
                        size = GetFinalPathNameByHandle(fileHandle.DangerousGetHandle(), buffer, buffer.Capacity, 0);

                        if (size == 0)
                        {
                            Marshal.ThrowExceptionForHR(Marshal.GetHRForLastWin32Error());
                        }
                    }

                    var realPath = buffer.ToString();

                    // The long-path prefix is stripped so callers such as SecurePath and
                    // IsActualFileName can compare the result with ordinary paths. Example:
                    // \\?\D:\Store becomes D:\Store.
                    if (realPath.StartsWith(@"\\?\"))
                    {
                        realPath = realPath.Substring(@"\\?\".Length);
                    }

                    return realPath;
                }
            }
            catch (Exception ex)
            {
                // Every failure yields the input path, so a caller that compares against its input
                // sees a match rather than an error.
                Logger.Warning(ex, "GetRealPath failed for {Path}", path);

                return path;
            }
        }

        /// <summary>
        /// Deletes whatever exists at the path, directory or file, and swallows every exception, so
        /// callers cannot tell whether anything was removed.
        /// </summary>
        public static void DeleteFileOrDirectory(string fileName)
        {
            try
            {
                if (Directory.Exists(fileName))
                {
                    // Directory.Delete is non-recursive here: it removes an empty directory or a
                    // directory link itself, while a non-empty real directory throws and is left
                    // in place.
                    Directory.Delete(fileName);
                }

                if (File.Exists(fileName))
                {
                    File.Delete(fileName);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        ///     Creates directory security with access restricted to LocalSystem account and administrators
        /// </summary>
        public static DirectorySecurity CreateProtectedDirectorySecurity()
        {
            var security = new DirectorySecurity();

            // The descriptor starts empty, so its only rules are the ones ResetToAllowedSidsOnly
            // adds, including read-and-execute for everyone.
            ResetToAllowedSidsOnly(security);

            return security;
        }

        /// <summary>
        /// Determines if file name is ACTUALLY given file name
        /// </summary>
        public static bool IsActualFileName(string fileName)
        {
            // True only when the file is not a reparse point, has a single name and resolves to
            // the same path, ignoring case and trailing backslashes. For a directory the first two
            // tests always pass because they require File.Exists, which leaves only the path
            // comparison, and a resolution failure also passes that comparison.
            return !IsSymbolicLink(fileName) && !IsHardLink(fileName) && GetRealPath(fileName).TrimEnd('\\').Equals(fileName.TrimEnd('\\'), StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Restricts ACL to administrators and LocalSystem account only
        /// </summary>
        /// <param name="path">Path to file or directory</param>
        public static bool RestrictAcl(string path)
        {
            try
            {
                // The Directory attribute chooses the ACL API; the ACL is read, rebuilt and
                // written back through the matching type.
                var isDirectory = (new FileInfo(path).Attributes & FileAttributes.Directory) == FileAttributes.Directory;
                var acl = isDirectory ? (FileSystemSecurity)Directory.GetAccessControl(path) : File.GetAccessControl(path);

                // Inheritance and all existing rules are dropped; then Administrators and
                // LocalSystem get full control and everyone gets read and execute.
                ResetToAllowedSidsOnly(acl);

                if (isDirectory)
                {
                    Directory.SetAccessControl(path, (DirectorySecurity)acl);
                }
                else
                {
                    File.SetAccessControl(path, (FileSecurity)acl);
                }

                return true;
            }
            catch (Exception ex)
            {
                // Any failure, from reading the attributes to writing the ACL, is logged and
                // reported as false rather than thrown.
                Logger.Error(ex, "Can't change ACL for {Path}, error: {Message}", path, ex.Message);

                return false;
            }
        }

        /// <summary>
        /// Adds read/write permissions with inheritance to given path for given account
        /// </summary>
        /// <param name="path">Path to file or directory</param>
        /// <param name="allowedSid">Account to get modify permissions</param>
        public static void GrantReadWriteAccess(string path, WellKnownSidType allowedSid)
        {
            try
            {
                if (!File.Exists(path) && !Directory.Exists(path))
                {
                    return;
                }

                // The SID is translated to an account name because the private overload matches
                // existing rules by account name.
                var account = (NTAccount)new SecurityIdentifier(allowedSid, null).Translate(typeof(NTAccount));
                var objectInfo = new FileInfo(path);

                // The ACL type passed below decides the granted set: directories get CreateFiles
                // and files get Delete.
                if ((objectInfo.Attributes & FileAttributes.Directory) == FileAttributes.Directory)
                {
                    var security = Directory.GetAccessControl(path);
                    bool ruleChanged;
                    GrantReadWriteAccess(account, security, out ruleChanged);

                    // The ACL is written back only when the overload reports a change, so a path
                    // that already grants the rights is not rewritten.
                    if (ruleChanged)
                    {
                        Directory.SetAccessControl(path, security);
                    }
                }
                else
                {
                    var security = File.GetAccessControl(path);
                    bool ruleChanged;
                    GrantReadWriteAccess(account, security, out ruleChanged);

                    if (ruleChanged)
                    {
                        File.SetAccessControl(path, security);
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, including a SID that has no account name; the
                // caller gets no result.
                Logger.Error(ex, "Can't grant permissions to {Path}", path);
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Fills a FileInformation from an open handle; IsHardLink reads its link count.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool GetFileInformationByHandle(
            SafeFileHandle hFile,
            out FileInformation lpFileInformation);

        /// <summary>
        /// Win32 CreateFile returns a SafeFileHandle that the using blocks close. The .NET enums
        /// are marshalled as plain 32-bit values, so their numeric values are what Win32 receives.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern SafeFileHandle CreateFile(
          [MarshalAs(UnmanagedType.LPTStr)] string filename,
          [MarshalAs(UnmanagedType.U4)] FileAccess access,
          [MarshalAs(UnmanagedType.U4)] FileShare share,
          IntPtr securityAttributes,
          [MarshalAs(UnmanagedType.U4)] FileMode creationDisposition,
          [MarshalAs(UnmanagedType.U4)] FileAttributes flagsAndAttributes,
          IntPtr templateFile);

        /// <summary>
        /// Explicit offsets reproduce the Win32 by-handle file information layout: a 4-byte
        /// attribute word, three 8-byte FILETIMEs, then 4-byte values, 52 bytes in all.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        private struct FileInformation
        {
            [FieldOffset(0)]
            public uint FileAttributes;
            [FieldOffset(4)]
            public System.Runtime.InteropServices.ComTypes.FILETIME CreationTime;
            [FieldOffset(12)]
            public System.Runtime.InteropServices.ComTypes.FILETIME LastAccessTime;
            [FieldOffset(20)]
            public System.Runtime.InteropServices.ComTypes.FILETIME LastWriteTime;
            [FieldOffset(28)]
            public uint VolumeSerialNumber;
            [FieldOffset(32)]
            public uint FileSizeHigh;
            [FieldOffset(36)]
            public uint FileSizeLow;
            /// <summary>
            /// Number of names the file has on disk; IsHardLink treats any value above 1 as a hard
            /// link.
            /// </summary>
            [FieldOffset(40)]
            public uint NumberOfLinks;
            [FieldOffset(44)]
            public uint FileIndexHigh;
            [FieldOffset(48)]
            public uint FileIndexLow;
        }

        /// <summary>
        /// The wide-character entry point takes a raw handle. GetRealPath passes DangerousGetHandle
        /// while the SafeFileHandle is still held open in its using block.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "GetFinalPathNameByHandleW", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern int GetFinalPathNameByHandle([In] IntPtr hFile, [Out] StringBuilder lpszFilePath, [In] int cchFilePath, [In] int dwFlags);

        /// <summary>
        /// Rebuilds a security object so that its rules come only from this helper.
        /// SetAccessRuleProtection with preserveInheritance false removes inherited rules and
        /// blocks inheritance from the parent, and the loop then removes every remaining explicit
        /// rule.
        /// </summary>
        private static void ResetToAllowedSidsOnly(FileSystemSecurity security)
        {
            // reset all access rules
            security.SetAccessRuleProtection(true, false);

            // remove all account-based rules
            var rules = security.GetAccessRules(true, true, typeof(NTAccount));
            // RemoveAccessRuleSpecific removes only a rule that matches in every field, so each
            // enumerated rule removes exactly itself.
            foreach (FileSystemAccessRule rule in rules)
            {
                security.RemoveAccessRuleSpecific(rule);
            }

            // now add full control to administrators and local system
            AllowFileSystemRights(security, FileSystemRights.FullControl, AllowedSids);

            // add read and execute for everyone
            AllowFileSystemRights(security, FileSystemRights.ReadAndExecute, WellKnownSidType.WorldSid);
        }

        /// <summary>
        /// Adds one Allow rule with the given rights for each SID type. The rules carry no
        /// inheritance flags, so on a directory they apply to that directory only. A SID with no
        /// mapped account throws during translation, and the exception reaches the caller.
        /// </summary>
        private static void AllowFileSystemRights(FileSystemSecurity security, FileSystemRights rights, params WellKnownSidType[] sidTypes)
        {
            sidTypes.ForEach(sidType =>
            {
                var accessRule = new FileSystemAccessRule(new SecurityIdentifier(sidType, null).Translate(typeof(NTAccount)),
                  rights, AccessControlType.Allow);
                security.AddAccessRule(accessRule);
            });
        }

        /// <summary>
        /// Ensures the account has an Allow rule covering the read/write set. The out flag reports
        /// whether the security object changed, and the caller writes it back only then.
        /// </summary>
        private static void GrantReadWriteAccess(NTAccount account, FileSystemSecurity fsSecurity, out bool ruleChanged)
        {
            ruleChanged = false;
            // Both kinds get read and write data, append, and read attributes, extended attributes
            // and permissions; a directory adds CreateFiles and a file adds Delete.
            var fsRights = FileSystemRights.ReadData | FileSystemRights.WriteData | FileSystemRights.AppendData | FileSystemRights.ReadExtendedAttributes | FileSystemRights.ReadAttributes | FileSystemRights.ReadPermissions | (fsSecurity is DirectorySecurity ? FileSystemRights.CreateFiles : FileSystemRights.Delete);
            FileSystemAccessRule existingRule = null;
            var rules = fsSecurity.GetAccessRules(true, true, typeof(NTAccount));

            foreach (FileSystemAccessRule rule in rules)
            {
                // Matching is by account name, and only the first match is kept, whether it is
                // explicit or inherited, Allow or Deny.
                if (rule.IdentityReference.Value == account.Value)
                {
                    existingRule = rule;

                    break;
                }
            }

            if (existingRule != null)
            {
                // If that single rule already holds every wanted bit, nothing changes and
                // ruleChanged stays false.
                if ((existingRule.FileSystemRights & fsRights) == fsRights)
                {
                    // it's there, we're fine
                    return;
                }

                // The merged rule keeps the existing rights, adds the wanted ones, and is always
                // Allow even if the matched rule was a Deny. Example: a file rule of
                // ReadAndExecute becomes ReadAndExecute plus the file set.
                var ruleModified = new FileSystemAccessRule(
                    account,
                    existingRule.FileSystemRights | fsRights,
                    AccessControlType.Allow);
                // ResetAccessRule removes the account's rules from the DACL before adding this
                // one, so the account ends up with one merged rule rather than an extra one.
                fsSecurity.ResetAccessRule(ruleModified);
            }
            else
            {
                var ruleNew = new FileSystemAccessRule(
                    account,
                    fsRights,
                    AccessControlType.Allow);
                fsSecurity.ResetAccessRule(ruleNew);
            }

            // Both the merge branch and the new-rule branch reach this point; only the early
            // return leaves the flag false.
            ruleChanged = true;
        }
        #endregion

        #region Access checker methods

        /// <summary>
        /// Determines if given identity has file or directory access
        /// </summary>
        public static bool HasAccess(string path, WindowsIdentity userIdentity, FileSystemRights rights)
        {
            // Rules are read as SIDs, explicit and inherited, so group membership can be tested by
            // SID. Exceptions are not caught here and reach the caller.
            var fileInfo = new FileInfo(path);
            AuthorizationRuleCollection acl;

            if ((fileInfo.Attributes & FileAttributes.Directory) == FileAttributes.Directory)
            {
                var directoryInfo = new DirectoryInfo(path);
                acl = directoryInfo.GetAccessControl().GetAccessRules(true, true, typeof(SecurityIdentifier));
            }
            else
            {
                acl = fileInfo.GetAccessControl().GetAccessRules(true, true, typeof(SecurityIdentifier));
            }

            return HasFileOrDirectoryAccess(userIdentity, rights, acl);
        }

        /// <summary>
        /// Folds one rule into the running flags. Returns false only for an explicit Deny that
        /// covers every requested bit; otherwise it returns true so scanning continues.
        /// </summary>
        private static bool HasAccess(
            FileSystemAccessRule rule,
            FileSystemRights right,
            ref bool inheritedDeny,
            ref bool inheritedAllow,
            ref bool ownAllow)
        {
            // A Deny counts only when it covers all requested bits by itself; a Deny of WriteData
            // alone is ignored when ReadData|WriteData is requested.
            if (rule.AccessControlType.Equals(AccessControlType.Deny))
            {
                if ((rule.FileSystemRights & right) == right)
                {
                    if (rule.IsInherited)
                    {
                        inheritedDeny = true;
                    }
                    else
                    {
                        return false; // overrides all
                    }
                }
            }
            else if (rule.AccessControlType.Equals(AccessControlType.Allow))
            {
                // An Allow likewise must cover all requested bits by itself, so separate rules for
                // ReadData and WriteData never add up to an allow of both.
                if ((rule.FileSystemRights & right) == right)
                {
                    if (rule.IsInherited)
                    {
                        inheritedAllow = true;
                    }
                    else
                    {
                        ownAllow = true;
                    }
                }
            }

            // Rules of any other type, and rules that cover only part of the request, leave the
            // flags unchanged.
            return true;
        }

        /// <summary>
        /// Scans every rule naming the user or a group the user belongs to. An explicit Deny
        /// returns false at once, even after an explicit Allow. Otherwise an explicit Allow wins,
        /// an inherited Allow wins only if no inherited Deny was seen, and no Allow means false.
        /// </summary>
        private static bool HasFileOrDirectoryAccess(WindowsIdentity identity, FileSystemRights right, AuthorizationRuleCollection acl)
        {
            var principal = new WindowsPrincipal(identity);
            bool ownAllow = false, inheritedAllow = false, inheritedDeny = false;

            foreach (FileSystemAccessRule rule in acl)
            {
                // A rule applies if its SID is the user's own or a role the token holds, such as
                // Administrators or Everyone; the cast holds because the caller read the rules as
                // SecurityIdentifier.
                bool sidMatches =
                    rule.IdentityReference.Equals(identity.User) ||
                    principal.IsInRole((SecurityIdentifier)rule.IdentityReference);

                if (!sidMatches)
                {
                    continue;
                }

                if (!HasAccess(rule, right, ref inheritedDeny, ref inheritedAllow, ref ownAllow))
                {
                    return false;
                }
            }

            // own allow overrides all
            if (ownAllow)
            {
                // Example: an inherited Deny of WriteData plus an explicit Allow of WriteData
                // gives true, while the same Deny with only an inherited Allow gives false.
                return true;
            }

            if (inheritedAllow)
            {
                return !inheritedDeny;
            }

            // With no covering Allow, explicit or inherited, access is refused even if no Deny
            // matched.
            return false;
        }
        #endregion
    }
}
