/*
 * Builds an ICommand bound to the given argument string.
 */
using System.Windows.Input;

namespace Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.Tiles
{
    internal interface ISpeedupCommandFactory
    {
        ICommand Create(string argument);
    }
}
