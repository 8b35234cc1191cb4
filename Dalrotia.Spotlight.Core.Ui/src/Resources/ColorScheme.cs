/*
 * The two color schemes the UI can use: dark and bright.
 */
namespace Dalrotia.Spotlight.Core.Ui.Resources
{
    public enum ColorScheme
    {
        Dark,
        Bright
    }
}
