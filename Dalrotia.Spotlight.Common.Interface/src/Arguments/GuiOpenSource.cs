/*
 * Single-member enum; Spotlight is 0, which is also its default value.
 */
namespace Dalrotia.Spotlight.Common.Interface.Arguments
{
    public enum GuiOpenSource: int
    {
        Spotlight = 0
    }
}
