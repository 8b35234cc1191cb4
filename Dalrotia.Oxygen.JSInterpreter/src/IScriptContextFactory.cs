/*
 * Defines how a script context is built from named host objects and startup scripts, with
 * cancellation.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Dalrotia.Oxygen.JSInterpreter
{
    public interface IScriptContextFactory
    {
        Task<IScriptContext> CreateContext(
            (string fieldName, object value)[] hostObjects,
            string[] scripts,
            CancellationToken cancelToken);
    }
}
