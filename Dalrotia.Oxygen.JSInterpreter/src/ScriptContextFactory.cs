/*
 * Builds script contexts. Each call creates a fresh Jint engine with CLR access and the caller's
 * cancellation token, and wraps it in a JSEngine. It then installs the host objects and runs all
 * startup scripts as one newline-joined source.
 */
using global::DryIocAttributes;
using Jint;
using Jint.Constraints;
using System.Threading;
using System.Threading.Tasks;
using Dalrotia.Oxygen.Common;

namespace Dalrotia.Oxygen.JSInterpreter
{
    [ExportEx(typeof(IScriptContextFactory))]
    public class ScriptContextFactory : IScriptContextFactory
    {
        private readonly IOxygenConfiguration _config;
        private readonly IScriptLogger _logger;

        public ScriptContextFactory(
            IOxygenConfiguration config,
            IScriptLogger logger)
        {
            _config = config;
            _logger = logger;
        }

        public async Task<IScriptContext> CreateContext(
            (string fieldName, object value)[] hostObjects,
            string[] scripts,
            CancellationToken cancelToken)
        {
            var scriptEngine = new global::Jint.Engine(options =>
            {
                options.AllowClr()
                .CancellationToken(cancelToken);
            });

            var jsEngine = new JSEngine(_logger, _config, scriptEngine);

            // Host objects must be installed before the scripts run so that startup code can
            // reference them.
            jsEngine.AddHostObjects(hostObjects);

            // Joining with newlines keeps one script's last line from running into the next
            // script's first line.
            return await jsEngine.Execute(string.Join("\n", scripts));
        }
    }
}
