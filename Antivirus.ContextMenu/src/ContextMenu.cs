/*
 * Adds a scan entry to the Explorer context menu for all files, folders and drives through
 * SharpShell. The entry is offered only while an Endpoint Protection SDK entry is registered.
 * Building the menu first applies the configured UI culture to the current thread and then creates
 * the item. Clicking the item writes the selected paths to a temp file and launches the scanner UI
 * with that file's name. All outside work goes through six services that the second constructor
 * can replace.
 */
using Antivirus.ContextMenu.Culture;
using Antivirus.ContextMenu.CurrentThread;
using Antivirus.ContextMenu.Epp;
using Antivirus.ContextMenu.EventLog;
using Antivirus.ContextMenu.FileAccess;
using SharpShell.Attributes;
using SharpShell.SharpContextMenu;
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using AV = Antivirus.ContextMenu.Resources.Antivirus_ContextMenu_Text;
using IProcess = Antivirus.ContextMenu.Process.IProcess;

namespace Antivirus.ContextMenu
{
    [ComVisible(true)]
    [COMServerAssociation(AssociationType.AllFilesAndFolders)]
    [COMServerAssociation(AssociationType.Drive)]
    public class ContextMenu : SharpContextMenu
    {
        /// <summary>
        /// Defaults come from each service's Instance property; the six-argument constructor
        /// overwrites all of them.
        /// </summary>
        private readonly ICulture _culture = Culture.Culture.Instance;
        private readonly IFileAccess _fileAccess = FileAccess.FileAccess.Instance;
        private readonly IProcess _process = Process.Process.Instance;
        private readonly IEventLog _eventLog = EventLog.EventLog.Instance;
        private readonly ICurrentThread _currentThread = CurrentThread.CurrentThread.Instance;
        private readonly IEpp _epp = Epp.Epp.Instance;

        public ContextMenu()
        {
        }

        public ContextMenu(ICulture culture, IFileAccess fileAccess, IProcess process, IEventLog eventLog, ICurrentThread currentThread, IEpp epp) : this()
        {
            _culture = culture;
            _fileAccess = fileAccess;
            _process = process;
            _eventLog = eventLog;
            _currentThread = currentThread;
            _epp = epp;
        }

        protected override bool CanShowMenu()
        {
            // The shell asks this before showing the menu, and each call rescans the registry, so
            // no entry appears when the SDK is not registered.
            return _epp.IsEppInstalled;
        }

        protected override ContextMenuStrip CreateMenu()
        {
            try
            {
                // Runs before the item is built so its text is read from resources after the
                // thread culture changes; any failure here is swallowed and the culture stays as
                // it was.
                SetCulture();
                var menu = new ContextMenuStrip();
                var avScanMenuItem = new ToolStripMenuItem()
                {
                    Text = AV.AvScanFiles,
                    Image = new Icon(Resources.Resources.logo, SystemInformation.SmallIconSize).ToBitmap(),
                    Name = "Dalrotia_Scan"
                };
                avScanMenuItem.Click += HandleClick;
                menu.Items.Add(avScanMenuItem);
                return menu;
            }
            catch(Exception ex)
            {
                _eventLog.LogError(ex, "Error while creating context menu item.");
                // Unlike click errors, this is logged and then rethrown, so the caller still sees
                // the failure.
                throw;
            }
        }

        private void HandleClick(object s, EventArgs e)
        {
            try
            {
                // SelectedItemPaths holds the shell selection; each path becomes one line in a new
                // temp file, and only the file name, not its full path, is passed on.
                var fileName = _fileAccess.WriteToTempFile(SelectedItemPaths);
                StartUi(fileName);
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, so a failed write or launch ends the click
                // quietly.
                _eventLog.LogError(ex, "Error while handling click.");
            }
            
        }

        private void StartUi(string fileName)
        {
            // For a returned name such as abc_av.txt the arguments become
            // /StartAntivirusScan=abc_av.txt.
            var commandLineArgs = $"/StartAntivirusScan={fileName}";
            // The UI path is fixed under the 32-bit Program Files folder, which is the (x86)
            // folder on 64-bit Windows.
            var pathToUI = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86),
                                        "Dalrotia",
                                        "Security",
                                        "Dalrotia.Spotlight.UI.Application.exe");
            _process.Start(pathToUI, commandLineArgs);
        }

        private void SetCulture()
        {
            try
            {
                // The first non-null name wins; UserCulture falls back to en-US by itself when its
                // key exists but lacks the value, so the system setting is read only when the user
                // key is missing or its value isn't a string.
                var culture = _culture.UserCulture ?? _culture.SystemCulture ?? _culture.DefaultCulture;
                // An unknown culture name throws here, and the empty catch leaves the thread
                // cultures unchanged.
                _currentThread.Culture = new System.Globalization.CultureInfo(culture);
                _currentThread.UICulture = new System.Globalization.CultureInfo(culture);
            }
            catch { }
        }
    }
}
