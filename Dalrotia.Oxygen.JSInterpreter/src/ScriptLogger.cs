/*
 * Forwards script console output to the configured application logger, tagging each entry with
 * [JINT].
 */
using DryIocAttributes;
using Dalrotia.Oxygen.Common;

namespace Dalrotia.Oxygen.JSInterpreter
{
    [ExportEx(typeof(IScriptLogger))]
    public class ScriptLogger : IScriptLogger
    {
        private readonly IOxygenConfiguration _config;

        public ScriptLogger(
            IOxygenConfiguration config)
        {
             _config = config;
        }

        public void Log(params object[] args)
        {
            // The @ in {@Args} asks the structured logger to destructure the argument array rather
            // than render it as a string.
            _config.Logger.Information("[JINT] Console.Log: {@Args}", args);
        }
    }
}
