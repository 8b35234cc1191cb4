/*
 * Creates named single-instance handles through Create or CreateGlobal.
 */
namespace Dalrotia.Spotlight.Common.Utils
{
    internal interface ISingleInstanceFactory
    {
        ISingleInstance Create(string name);
        ISingleInstance CreateGlobal(string name);
    }
}
