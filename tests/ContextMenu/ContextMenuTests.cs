using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Antivirus.ContextMenu.Culture;
using Antivirus.ContextMenu.Epp;
using Antivirus.ContextMenu.EventLog;
using Antivirus.ContextMenu.Process;
using Microsoft.Win32;
using Xunit;
using ExplorerMenu = Antivirus.ContextMenu.ContextMenu;

namespace Spotlight.Tests.ContextMenu
{
    /// <summary>
    /// The Explorer plug-in as Explorer drives it: selection handed over, menu asked for, item
    /// clicked (Windows Forms needs an X display here).
    /// </summary>
    public class ContextMenuTests
    {
        private readonly Launcher _launcher = new Launcher();
        private readonly Log _log = new Log();

        [Fact]
        public void The_menu_shows_only_when_endpoint_protection_is_installed()
        {
            Assert.Null(Menu(eppInstalled: false).QueryContextMenu());

            var item = (ToolStripItem)Assert.Single(Menu(eppInstalled: true).QueryContextMenu().Items);
            Assert.Equal("Dalrotia_Scan", item.Name);
            Assert.Equal("Scan with Dalrotia Security", item.Text);
            Assert.NotNull(item.Image);
        }

        [Fact]
        public void A_click_writes_the_selection_to_a_temp_file_and_starts_the_scan_in_the_main_window()
        {
            var menu = Menu(eppInstalled: true);
            menu.Initialize(new[] { @"C:\Users\me\a.exe", @"D:\" });

            menu.QueryContextMenu().Items["Dalrotia_Scan"].PerformClick();

            var (path, arguments) = Assert.Single(_launcher.Started);
            Assert.Equal(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), "Dalrotia", "Security", "Dalrotia.Spotlight.UI.Application.exe"), path);
            Assert.StartsWith("/StartAntivirusScan=", arguments);
            var fileName = arguments.Substring("/StartAntivirusScan=".Length);
            Assert.Equal(Path.GetFileName(fileName), fileName);
            var list = Path.Combine(Path.GetTempPath(), fileName);
            Assert.Equal(new[] { @"C:\Users\me\a.exe", @"D:\" }, File.ReadAllLines(list));
            File.Delete(list);
            Assert.Empty(_log.Errors);
        }

        [Fact]
        public void A_failed_start_is_logged_and_not_thrown()
        {
            _launcher.Failure = new InvalidOperationException("no such file");
            var menu = Menu(eppInstalled: true);
            menu.Initialize(new[] { "a.txt" });

            menu.QueryContextMenu().Items[0].PerformClick();

            Assert.Equal("Error while handling click.", Assert.Single(_log.Errors));
        }

        [Fact]
        public void Endpoint_protection_counts_as_installed_when_an_uninstall_entry_names_it()
        {
            const string uninstall = @"Software\Microsoft\Windows\CurrentVersion\Uninstall";
            var pattern = new Regex("^Endpoint Protection SDK");
            using (var key = Registry.CurrentUser.CreateSubKey(uninstall + @"\SpotlightTests"))
            {
                key.SetValue("DisplayName", "Endpoint Protection Suite");
                Assert.False(global::Antivirus.ContextMenu.Epp.Epp.IsApplicationRegistered(pattern, RegistryHive.CurrentUser, RegistryView.Registry64));

                key.SetValue("DisplayName", "Endpoint Protection SDK 4.2");
                Assert.True(global::Antivirus.ContextMenu.Epp.Epp.IsApplicationRegistered(pattern, RegistryHive.CurrentUser, RegistryView.Registry64));
            }

            Registry.CurrentUser.DeleteSubKeyTree(uninstall + @"\SpotlightTests");
        }

        private ExplorerMenu Menu(bool eppInstalled)
        {
            return new ExplorerMenu(global::Antivirus.ContextMenu.Culture.Culture.Instance, global::Antivirus.ContextMenu.FileAccess.FileAccess.Instance,
                _launcher, _log, global::Antivirus.ContextMenu.CurrentThread.CurrentThread.Instance, new Installation(eppInstalled));
        }

        private class Installation : IEpp
        {
            public Installation(bool installed) => IsEppInstalled = installed;

            public bool IsEppInstalled { get; }
        }

        private class Launcher : IProcess
        {
            public readonly List<(string, string)> Started = new List<(string, string)>();
            public Exception Failure;

            public void Start(string process, string arguments)
            {
                if (Failure != null)
                {
                    throw Failure;
                }

                Started.Add((process, arguments));
            }
        }

        private class Log : IEventLog
        {
            public readonly List<string> Errors = new List<string>();

            public void LogError(Exception ex, string error) => Errors.Add(error);
        }
    }
}
