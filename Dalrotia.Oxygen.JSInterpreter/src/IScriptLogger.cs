/*
 * Receives the values a script passes to its console object's Log method.
 */
namespace Dalrotia.Oxygen.JSInterpreter
{
    public interface IScriptLogger
    {
        void Log(params object[] args);
    }
}
