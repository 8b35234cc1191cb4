/*
 * Declares creation of named single-instance handles, in plain and global variants.
 */
namespace Dalrotia.Spotlight.Common.Utils
{
    interface ISingleInstanceFactory
    {
        ISingleInstance Create(string name);
        ISingleInstance CreateGlobal(string name);
    }
}
