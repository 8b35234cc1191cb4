// Replaces the COM interop assembly Interop.IWshRuntimeLibrary (Windows Script Host): WshShell.CreateShortcut and IWshShortcut, calling the system's WScript.Shell object by late binding.
using System;
using System.Reflection;

namespace IWshRuntimeLibrary
{
    public interface IWshShortcut
    {
        string FullName { get; }

        string TargetPath { get; set; }

        string Arguments { get; set; }

        string WorkingDirectory { get; set; }

        void Save();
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

        public string FullName => Get(nameof(FullName));

        public string TargetPath
        {
            get => Get(nameof(TargetPath));
            set => Set(nameof(TargetPath), value);
        }

        public string Arguments
        {
            get => Get(nameof(Arguments));
            set => Set(nameof(Arguments), value);
        }

        public string WorkingDirectory
        {
            get => Get(nameof(WorkingDirectory));
            set => Set(nameof(WorkingDirectory), value);
        }

        public void Save() => WshShell.Invoke(_shortcut, nameof(Save), BindingFlags.InvokeMethod);

        private string Get(string name) => (string)WshShell.Invoke(_shortcut, name, BindingFlags.GetProperty);

        private void Set(string name, string value) => WshShell.Invoke(_shortcut, name, BindingFlags.SetProperty, value);
    }
}
