/*
 * Six item categories, numbered from zero in declaration order: File through Directory.
 */
namespace Dalrotia.Spotlight.Common.Utils.Logging
{
    public enum ItemKind
    {
        File,
        Registry,
        Startup,
        Cookie,
        Privacy,
        Directory
    }
}
