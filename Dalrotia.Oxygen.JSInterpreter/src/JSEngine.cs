/*
 * Wraps one Jint engine as a script context. The constructor exposes the logger to scripts as
 * `console`. Invoke calls a named script function and Execute evaluates source text, each on a
 * thread-pool task. Both store their result in a shared field that GetLastCompletionResults
 * converts to a CLR object. Both also log any failure to the configured logger and rethrow it.
 */
using System.Threading.Tasks;
using Dalrotia.Common.Guards;
using Dalrotia.Oxygen.Common;
using Jint.Native;

namespace Dalrotia.Oxygen.JSInterpreter
{
    public class JSEngine : IScriptContext
    {
        private readonly global::Jint.Engine _engine;
        private readonly IOxygenConfiguration _config;
        /// <summary>
        /// Holds undefined until a call succeeds; a failed call leaves the previous result in
        /// place.
        /// </summary>
        private JsValue _lastCompletionValue = JsValue.Undefined;

        internal JSEngine(
            IScriptLogger logger,
            IOxygenConfiguration config,
            global::Jint.Engine scriptEngine)
        {
            _config = config;
            _engine = scriptEngine;
            _engine.SetValue("console", logger);
        }

        public object GetLastCompletionResults()
        {
            return _lastCompletionValue.ToObject();
        }

        public Task<IScriptContext> Invoke(string script, params object[] args)
        {
            Guard.NotNullOrEmpty(script, nameof(script));

            return Task.Run(() =>
            {
                try
                {
                    // The script argument is the name of a property in the engine's global scope
                    // to call with args, not source text.
                    _lastCompletionValue = _engine.Invoke(script, args);
                    return (IScriptContext)this;
                }
                catch (System.Exception e)
                {
                    _config.Logger.Error(e, "Jint.Invoke exception handler");
                    // A bare throw keeps the original stack trace, so callers awaiting the task
                    // see the engine's own exception.
                    throw;
                }
            });
        }

        public Task<IScriptContext> Execute(string script)
        {
            Guard.NotNullOrEmpty(script, nameof(script));

            return Task.Run(() =>
            {
                try
                {
                    _lastCompletionValue = _engine.Evaluate(script);
                    return (IScriptContext)this;
                }
                catch (System.Exception e)
                {
                    _config.Logger.Error(e, "Jint.Execute exception handler");
                    throw;
                }
            });
        }

        internal void AddHostObjects((string fieldName, object value)[] hostObjects)
        {
            // Entries are applied in order, so a later duplicate name, or one named console,
            // overwrites the earlier value.
            foreach (var tuple in hostObjects)
                _engine.SetValue(tuple.fieldName, tuple.value);
        }
    }
}
