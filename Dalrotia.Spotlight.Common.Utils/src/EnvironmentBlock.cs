using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace Dalrotia.Spotlight.Common.Utils
{
    /// <summary>
    /// The environment variables a user's processes start with, read from the user's token.
    /// </summary>
    internal static class EnvironmentBlock
    {
        public static IDictionary<string, string> CreateForUser(SafeAccessTokenHandle userToken)
        {
            if (!CreateEnvironmentBlock(out var block, userToken, false))
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }

            try
            {
                // The block is a list of "name=value" strings, each ended by a null character and
                // the whole ended by an empty string.
                var variables = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                var current = block;
                while (true)
                {
                    var entry = Marshal.PtrToStringUni(current);
                    if (string.IsNullOrEmpty(entry))
                    {
                        break;
                    }

                    // Entries such as "=C:=C:\" start with '=', so the separator is searched
                    // after the first character.
                    var separator = entry.IndexOf('=', 1);
                    if (separator > 0)
                    {
                        variables[entry.Substring(0, separator)] = entry.Substring(separator + 1);
                    }

                    current = IntPtr.Add(current, (entry.Length + 1) * sizeof(char));
                }

                return variables;
            }
            finally
            {
                DestroyEnvironmentBlock(block);
            }
        }

        [DllImport("userenv.dll", SetLastError = true)]
        private static extern bool CreateEnvironmentBlock(out IntPtr environment, SafeAccessTokenHandle token, bool inherit);

        [DllImport("userenv.dll", SetLastError = true)]
        private static extern bool DestroyEnvironmentBlock(IntPtr environment);
    }
}
