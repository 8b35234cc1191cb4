using System;
using System.IO;
using System.Linq;

namespace Antivirus.ContextMenu.Example
{
    /// <summary>
    /// Explorer's part, and no more: hands the plug-in the selected files, asks for its menu and
    /// clicks the menu's item.
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            var extension = new ContextMenu();
            extension.Initialize(args.Select(Path.GetFullPath));

            var menu = extension.QueryContextMenu();
            if (menu == null)
            {
                Console.WriteLine("No menu: the plug-in shows none for this selection.");
                return 1;
            }

            var item = menu.Items[0];
            Console.WriteLine($"Menu item: {item.Text}");
            item.PerformClick();
            Console.WriteLine("Clicked.");
            return 0;
        }
    }
}
