/*
 * Creates single-instance handles by name, with a separate method for the global variant.
 */
namespace Dalrotia.Spotlight.Common.Utils
{
    interface ISingleInstanceFactory
    {
        ISingleInstance Create(string name);

        ISingleInstance CreateGlobal(string name);
    }
}
