/*
 * Describes one scan target path, splitting it into folder and file name and giving existing
 * directories an icon glyph.
 */
using System.IO;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Scanner;

public class ScannerItem
{
    public string Name { get; }

    public string Path { get; }

    public string Location { get; }

    public char Icon { get; }

    public bool Scanned { get; }

    public ScannerItem(string path)
    {
        Path = path;

        var index = path.LastIndexOf('\\');

        // Splits at the last backslash: "C:\Temp\a.txt" gives index 7, Location "C:\Temp" and Name
        // "a.txt". With no backslash, or only one at position 0, Name is the whole path and
        // Location stays null.
        if (index > 0 && path.Length > index)
        {
            Location = path.Substring(startIndex: 0, length: index);
            Name = path.Substring(startIndex: index + 1, length: path.Length - index - 1);
        }
        else
        {
            Name = path;
        }

        // Files and paths that do not exist keep the default '\0' icon.
        if (Directory.Exists(path))
        {
            Icon = '\uE008';
        }
    }

    public ScannerItem(string path, bool scanned) : this(path)
    {
        Scanned = scanned;
    }
}
