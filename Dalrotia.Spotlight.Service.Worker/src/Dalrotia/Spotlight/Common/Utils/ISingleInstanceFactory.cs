/*
 * Creates named single-instance handles through Create, or through the global-scope CreateGlobal.
 */
namespace Dalrotia.Spotlight.Common.Utils
{
    internal interface ISingleInstanceFactory
    {
        ISingleInstance Create(string name);

        ISingleInstance CreateGlobal(string name);
    }
}
