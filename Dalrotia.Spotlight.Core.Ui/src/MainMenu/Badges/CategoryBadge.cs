/*
 * Flag set of badges a menu category can carry; the values are powers of two so they combine.
 */
using System;

namespace Dalrotia.Spotlight.Core.Ui.MainMenu.Badges
{
    [Flags]
    public enum CategoryBadge
    {
        None = 0,
        New = 1,
        Beta = 2,
        CyberSale = 4
    }
}
