/*
 * Culture and UI culture setters the menu uses before reading text.
 */
using System.Globalization;

namespace Antivirus.ContextMenu.CurrentThread
{
    public interface ICurrentThread
    {
        CultureInfo Culture { get; set; }
        CultureInfo UICulture { get; set; }
    }
}
