/*
 * Registers an assembly, optionally with codebase, and returns a bool. Standard output and error
 * text are exposed afterwards for diagnosis.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.ShellExtensionContextMenu
{
    interface IRegAsm
    {
        bool Register(string assemblyPath, bool codebase);

        string StandardOutput { get; }

        string StandardError { get; }
    }
}
