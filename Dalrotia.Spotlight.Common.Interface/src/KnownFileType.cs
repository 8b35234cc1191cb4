/*
 * File categories 0 to 7; Executable at 7 follows the catch-all Other at 6.
 */
namespace Dalrotia.Spotlight.Common.Interface
{
    public enum KnownFileType: int
    {
        Graphic = 0,
        Audio = 1,
        Document = 2,
        Video = 3,
        Archive = 4,
        Web = 5,
        Other = 6,
        Executable = 7
    }
}
