using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Threading;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Utils.Logging;
using DryIocAttributes;
using Microsoft.Win32.SafeHandles;
using Serilog;

namespace Dalrotia.Spotlight.Common.Utils
{
    /// <summary>
    /// Works through the terminal services session API: the user token of a session comes from
    /// WTSQueryUserToken, which only a service running as LocalSystem may call.
    /// </summary>
    [ExportEx(typeof(IImpersonate))]
    public class Impersonate : IImpersonate
    {
        private const uint NoSession = 0xFFFFFFFF;
        private static readonly TimeSpan SessionPollInterval = TimeSpan.FromSeconds(1);

        private readonly ILogger _logger = LoggerFactory.GetLogger<Impersonate>(Component.Default);

        public bool IsSystemContext()
        {
            using (var identity = WindowsIdentity.GetCurrent())
            {
                return identity.IsSystem;
            }
        }

        /// <summary>
        /// The session of the user at the console; -1 when no one is logged on there.
        /// </summary>
        public static int DetectCurrentUserSessionId()
        {
            return unchecked((int)NativeMethods.WTSGetActiveConsoleSessionId());
        }

        /// <summary>
        /// The program Windows starts as the user's shell (the Winlogon Shell value), explorer.exe
        /// when it is not set.
        /// </summary>
        public static string GetShellName()
        {
            var shell = Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion\Winlogon", "Shell", null) as string;
            return string.IsNullOrWhiteSpace(shell) ? "explorer.exe" : shell.Trim();
        }

        public Maybe<uint> GetActiveSessionId()
        {
            var sessionId = NativeMethods.WTSGetActiveConsoleSessionId();
            return sessionId == NoSession ? Maybe<uint>.None : sessionId;
        }

        public Maybe<string> GetActiveUserSid()
            => GetActiveSessionId().Select(GetIdentityFromSession).Select(identity => identity.User?.Value);

        public Maybe<WindowsIdentity> GetIdentityFromSession(uint sessionId)
        {
            if (!NativeMethods.WTSQueryUserToken(sessionId, out var token))
            {
                _logger.Debug("No user token for session {SessionId}: {Error}", sessionId, Marshal.GetLastWin32Error());
                return Maybe.None;
            }

            using (token)
            {
                return new WindowsIdentity(token.DangerousGetHandle());
            }
        }

        public bool WaitSessionReady(uint sessionId, TimeSpan timeout)
        {
            var stopwatch = System.Diagnostics.Stopwatch.StartNew();
            while (true)
            {
                if (NativeMethods.WTSQueryUserToken(sessionId, out var token))
                {
                    token.Dispose();
                    return true;
                }

                if (stopwatch.Elapsed >= timeout)
                {
                    return false;
                }

                Thread.Sleep(SessionPollInterval);
            }
        }

        public void ImpersonateAsUser(uint sessionId, Action<SafeAccessTokenHandle> action)
        {
            if (!NativeMethods.WTSQueryUserToken(sessionId, out var token))
            {
                throw new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error(), $"Cannot get the user token of session {sessionId}");
            }

            using (token)
            {
                WindowsIdentity.RunImpersonated(token, () => action(token));
            }
        }

        public int StartInActiveSession(string fileName, string arguments, bool hideWindow = false)
            => GetActiveSessionId().Match(sessionId => StartInSessionAsUser(fileName, arguments, sessionId, hideWindow), () =>
            {
                _logger.Error("Cannot start {FileName}: no active session", fileName);
                return -1;
            });

        public int StartInSessionAsUser(string fileName, string arguments, uint sessionId, bool hideWindow)
        {
            if (!NativeMethods.WTSQueryUserToken(sessionId, out var userToken))
            {
                _logger.Error("Cannot start {FileName}: no user token for session {SessionId} ({Error})", fileName, sessionId, Marshal.GetLastWin32Error());
                return -1;
            }

            using (userToken)
            {
                return StartWithToken(userToken, fileName, arguments, hideWindow, useUserEnvironment: true);
            }
        }

        public int StartInSessionAsCurrent(string fileName, string arguments, uint sessionId, bool hideWindow)
        {
            if (!NativeMethods.OpenProcessToken(Process.GetCurrentProcess().Handle, NativeMethods.TokenAllAccess, out var processToken))
            {
                _logger.Error("Cannot start {FileName}: cannot open the process token ({Error})", fileName, Marshal.GetLastWin32Error());
                return -1;
            }

            using (processToken)
            {
                if (!NativeMethods.DuplicateTokenEx(processToken, NativeMethods.TokenAllAccess, IntPtr.Zero,
                        NativeMethods.SecurityImpersonation, NativeMethods.TokenPrimary, out var sessionToken))
                {
                    _logger.Error("Cannot start {FileName}: cannot duplicate the process token ({Error})", fileName, Marshal.GetLastWin32Error());
                    return -1;
                }

                using (sessionToken)
                {
                    if (!NativeMethods.SetTokenInformation(sessionToken, NativeMethods.TokenSessionId, ref sessionId, sizeof(uint)))
                    {
                        _logger.Error("Cannot start {FileName} in session {SessionId} ({Error})", fileName, sessionId, Marshal.GetLastWin32Error());
                        return -1;
                    }

                    return StartWithToken(sessionToken, fileName, arguments, hideWindow, useUserEnvironment: false);
                }
            }
        }

        public Maybe<bool> IsUserSessionInAdministratorRole(uint sessionId)
            => GetIdentityFromSession(sessionId).Select(IsAdministrator);

        public Maybe<(uint SessionId, bool IsAdmin)> IsActiveUserSessionInAdministratorRole()
            => GetActiveSessionId().Select(sessionId => IsUserSessionInAdministratorRole(sessionId).Select(isAdmin => (sessionId, isAdmin)));

        /// <summary>
        /// Under UAC an administrator's session token is the filtered (limited) one, which is not
        /// in the Administrators role; such a token still counts as an administrator.
        /// </summary>
        private static bool IsAdministrator(WindowsIdentity identity)
        {
            using (identity)
            {
                if (NativeMethods.GetTokenInformation(identity.Token, NativeMethods.TokenElevationType, out var elevationType, sizeof(int), out _)
                    && elevationType == NativeMethods.TokenElevationTypeLimited)
                {
                    return true;
                }

                return new WindowsPrincipal(identity).IsInRole(WindowsBuiltInRole.Administrator);
            }
        }

        private int StartWithToken(SafeAccessTokenHandle token, string fileName, string arguments, bool hideWindow, bool useUserEnvironment)
        {
            var primaryToken = token;
            var environment = IntPtr.Zero;
            try
            {
                if (useUserEnvironment)
                {
                    if (!NativeMethods.DuplicateTokenEx(token, NativeMethods.TokenAllAccess, IntPtr.Zero,
                            NativeMethods.SecurityImpersonation, NativeMethods.TokenPrimary, out primaryToken))
                    {
                        _logger.Error("Cannot start {FileName}: cannot duplicate the user token ({Error})", fileName, Marshal.GetLastWin32Error());
                        return -1;
                    }

                    NativeMethods.CreateEnvironmentBlock(out environment, primaryToken, false);
                }

                var startupInfo = new NativeMethods.StartupInfo
                {
                    cb = Marshal.SizeOf(typeof(NativeMethods.StartupInfo)),
                    lpDesktop = @"winsta0\default",
                    dwFlags = NativeMethods.StartfUseShowWindow,
                    wShowWindow = hideWindow ? NativeMethods.SwHide : NativeMethods.SwShow
                };

                var creationFlags = NativeMethods.CreateUnicodeEnvironment | (hideWindow ? NativeMethods.CreateNoWindow : 0);
                var commandLine = $"\"{fileName}\" {arguments}".TrimEnd();

                if (!NativeMethods.CreateProcessAsUser(primaryToken, null, commandLine, IntPtr.Zero, IntPtr.Zero, false, creationFlags,
                        environment, Path.GetDirectoryName(fileName), ref startupInfo, out var processInformation))
                {
                    _logger.Error("Cannot start {FileName} ({Error})", fileName, Marshal.GetLastWin32Error());
                    return -1;
                }

                NativeMethods.CloseHandle(processInformation.hThread);
                NativeMethods.CloseHandle(processInformation.hProcess);
                _logger.Information("Started {FileName} as process {ProcessId}", fileName, processInformation.dwProcessId);
                return processInformation.dwProcessId;
            }
            finally
            {
                if (environment != IntPtr.Zero)
                {
                    NativeMethods.DestroyEnvironmentBlock(environment);
                }

                if (!ReferenceEquals(primaryToken, token))
                {
                    primaryToken?.Dispose();
                }
            }
        }

        private static class NativeMethods
        {
            public const uint TokenAllAccess = 0xF01FF;
            public const int SecurityImpersonation = 2;
            public const int TokenPrimary = 1;
            public const int TokenSessionId = 12;
            public const int TokenElevationType = 18;
            public const int TokenElevationTypeLimited = 3;
            public const uint CreateUnicodeEnvironment = 0x00000400;
            public const uint CreateNoWindow = 0x08000000;
            public const int StartfUseShowWindow = 0x00000001;
            public const short SwHide = 0;
            public const short SwShow = 5;

            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
            public struct StartupInfo
            {
                public int cb;
                public string lpReserved;
                public string lpDesktop;
                public string lpTitle;
                public int dwX;
                public int dwY;
                public int dwXSize;
                public int dwYSize;
                public int dwXCountChars;
                public int dwYCountChars;
                public int dwFillAttribute;
                public int dwFlags;
                public short wShowWindow;
                public short cbReserved2;
                public IntPtr lpReserved2;
                public IntPtr hStdInput;
                public IntPtr hStdOutput;
                public IntPtr hStdError;
            }

            [StructLayout(LayoutKind.Sequential)]
            public struct ProcessInformation
            {
                public IntPtr hProcess;
                public IntPtr hThread;
                public int dwProcessId;
                public int dwThreadId;
            }

            [DllImport("kernel32.dll")]
            public static extern uint WTSGetActiveConsoleSessionId();

            [DllImport("wtsapi32.dll", SetLastError = true)]
            public static extern bool WTSQueryUserToken(uint sessionId, out SafeAccessTokenHandle token);

            [DllImport("advapi32.dll", SetLastError = true)]
            public static extern bool OpenProcessToken(IntPtr processHandle, uint desiredAccess, out SafeAccessTokenHandle token);

            [DllImport("advapi32.dll", SetLastError = true)]
            public static extern bool DuplicateTokenEx(SafeAccessTokenHandle existingToken, uint desiredAccess, IntPtr tokenAttributes,
                int impersonationLevel, int tokenType, out SafeAccessTokenHandle newToken);

            [DllImport("advapi32.dll", SetLastError = true)]
            public static extern bool SetTokenInformation(SafeAccessTokenHandle token, int tokenInformationClass, ref uint tokenInformation, int tokenInformationLength);

            [DllImport("advapi32.dll", SetLastError = true)]
            public static extern bool GetTokenInformation(IntPtr token, int tokenInformationClass, out int tokenInformation, int tokenInformationLength, out int returnLength);

            [DllImport("userenv.dll", SetLastError = true)]
            public static extern bool CreateEnvironmentBlock(out IntPtr environment, SafeAccessTokenHandle token, bool inherit);

            [DllImport("userenv.dll", SetLastError = true)]
            public static extern bool DestroyEnvironmentBlock(IntPtr environment);

            [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
            public static extern bool CreateProcessAsUser(SafeAccessTokenHandle token, string applicationName, string commandLine,
                IntPtr processAttributes, IntPtr threadAttributes, bool inheritHandles, uint creationFlags, IntPtr environment,
                string currentDirectory, ref StartupInfo startupInfo, out ProcessInformation processInformation);

            [DllImport("kernel32.dll", SetLastError = true)]
            public static extern bool CloseHandle(IntPtr handle);
        }
    }
}
