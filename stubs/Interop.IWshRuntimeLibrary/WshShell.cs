// Replaces the COM interop assembly Interop.IWshRuntimeLibrary (Windows Script Host): WshShell.CreateShortcut and the IWshShortcut members that are read, calling the system's WScript.Shell object by late binding.
using System;
using System.Reflection;

namespace IWshRuntimeLibrary
{
    public interface IWshShortcut
    {
        string TargetPath { get; }

        string Arguments { get; }
    }

    /// <summary>
    /// The WScript.Shell object; creating it fails where Windows Script Host is not installed.
    /// </summary>
    public class WshShell
    {
        private readonly object _shell = Activator.CreateInstance(Type.GetTypeFromProgID("WScript.Shell", true));

        /// <summary>
        /// Opens the shortcut file (or prepares a new one); the result is an IWshShortcut.
        /// </summary>
        public object CreateShortcut(string PathLink)
            => new WshShortcut(Invoke(_shell, "CreateShortcut", BindingFlags.InvokeMethod, PathLink));

        internal static object Invoke(object target, string name, BindingFlags flags, params object[] args)
            => target.GetType().InvokeMember(name, flags, null, target, args);
    }

    internal sealed class WshShortcut : IWshShortcut
    {
        private readonly object _shortcut;

        public WshShortcut(object shortcut)
        {
            _shortcut = shortcut;
        }

        public string TargetPath => Get(nameof(TargetPath));

        public string Arguments => Get(nameof(Arguments));

        private string Get(string name) => (string)WshShell.Invoke(_shortcut, name, BindingFlags.GetProperty);
    }
}
