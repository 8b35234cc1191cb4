using System;
using System.IO;

namespace Dalrotia.Spotlight.Common.Utils.Logging
{
    /// <summary>
    /// A log file of one resolve run: one line per item changed or skipped, named by item kind.
    /// </summary>
    public class ResolverLogger : IDisposable
    {
        private readonly TextWriter _writer;

        public ResolverLogger(TextWriter writer, string resolver, bool completeMode)
        {
            _writer = writer;
            WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {resolver} resolve ({(completeMode ? "complete" : "limited")} mode)");
        }

        public void WriteLine(string text)
        {
            _writer.WriteLine(text);
        }

        public void ResolveFile(string path) => Write("Resolved", ItemKind.File, path);

        public void SkipFile(string path) => Write("Skipped", ItemKind.File, path);

        public void ResolveRegistry(string key, string item) => Write("Resolved", ItemKind.Registry, $"{key} {item}");

        public void ResolveStartup(string kind, string name, string currentState, string newState)
            => Write("Resolved", ItemKind.Startup, $"{kind} {name}: {currentState} -> {newState}");

        public void ResolveCookie(string domain, string fileName) => Write("Resolved", ItemKind.Cookie, $"{domain} {fileName}");

        public void ResolvePrivacy(string id) => Write("Resolved", ItemKind.Privacy, id);

        public void Dispose()
        {
            _writer.Dispose();
        }

        private void Write(string action, ItemKind kind, string item)
        {
            WriteLine($"{action} {kind}: {item}");
        }
    }
}
