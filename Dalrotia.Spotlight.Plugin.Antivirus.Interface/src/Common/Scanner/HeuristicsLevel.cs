/*
 * Strength of heuristic scanning, rising from Off at 0 to Paranoid at 3.
 */
namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Scanner
{
    public enum HeuristicsLevel
    {
        Off = 0,
        Lazy = 1,
        Normal = 2,
        Paranoid = 3,
    }
}
