/*
 * Defines a script session whose calls run script code and keep the last completion value for
 * later reading.
 */
using System.Threading.Tasks;

namespace Dalrotia.Oxygen.JSInterpreter
{
    public interface IScriptContext
    {
        Task<IScriptContext> Invoke(string script, params object[] args);

        Task<IScriptContext> Execute(string script);

        object GetLastCompletionResults();
    }
}
