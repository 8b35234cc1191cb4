/*
 * Maps a NativeLibrary value to the full path of its DLL in the application's base directory, and
 * throws NotSupportedException for any other value.
 */
using System;
using System.IO;

namespace Dalrotia.Spotlight.Common.Utils.NativeApi
{
    public static class NativeLibraryPath
    {
        public static string GetFor(NativeLibrary nativeLibrary)
        {
            switch (nativeLibrary)
            {
                case NativeLibrary.GameBooster:
                    // The path is built from the AppDomain base directory, not the current working
                    // directory, so the result does not depend on where the process was started.
                    return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GameOptimizer.dll");
                case NativeLibrary.Backup:
                    return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Backup.dll");
                default:
                    throw new NotSupportedException($"Native library with id {nativeLibrary} is not supported");
            }
        }
    }
}
