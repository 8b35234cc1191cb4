// Replaces SharpShell's SharpContextMenu: the base of a context-menu shell extension, with the two calls the shell makes on it.
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace SharpShell.SharpContextMenu
{
    public abstract class SharpContextMenu
    {
        /// <summary>The paths of the items the menu is opened for.</summary>
        protected IEnumerable<string> SelectedItemPaths { get; private set; } = Enumerable.Empty<string>();

        /// <summary>Whether the extension adds its menu for the current selection.</summary>
        protected abstract bool CanShowMenu();

        protected abstract ContextMenuStrip CreateMenu();

        /// <summary>The shell hands over the selection (IShellExtInit.Initialize).</summary>
        public void Initialize(IEnumerable<string> selectedItemPaths)
        {
            SelectedItemPaths = selectedItemPaths.ToList();
        }

        /// <summary>The shell asks for the menu items (IContextMenu.QueryContextMenu): none when CanShowMenu says no.</summary>
        public ContextMenuStrip QueryContextMenu()
        {
            return CanShowMenu() ? CreateMenu() : null;
        }
    }
}
