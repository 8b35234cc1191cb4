/*
 * Creates single-instance handles from a name, in either a plain or a global form.
 */
namespace Dalrotia.Spotlight.Common.Utils;

internal interface ISingleInstanceFactory
{
    ISingleInstance Create(string name);

    ISingleInstance CreateGlobal(string name);
}
