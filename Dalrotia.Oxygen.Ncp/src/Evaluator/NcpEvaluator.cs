/*
 * Runs JavaScript in a new script context for each call, with the stored platform bridge loaded
 * and the native bridge injected under the name "NCP". ExecuteAsync builds a context from a
 * generated entry-point function, the bridge, an optional setMessageId call and the named
 * evaluator script, then invokes api with args. ExecuteScriptAsync loads the bridge and a
 * setMessageId call, then executes a script taken by name from the message's stored resource
 * payload. All content comes from INcpStorage, and a missing piece raises NcpEvaluatorException
 * before any script is run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Dalrotia.Common.Guards;
using Dalrotia.Oxygen.Ncp.Bridge;
using Dalrotia.Oxygen.Ncp.Db;
using Dalrotia.Oxygen.JSInterpreter;
using DryIocAttributes;

namespace Dalrotia.Oxygen.Ncp.Evaluator
{
    /// <summary>
    /// Single Threaded, Not thread safe
    /// </summary>
    [ExportEx(typeof(INcpEvaluator))]
    public class NcpEvaluator : INcpEvaluator
    {
        /// <summary>
        /// Source of the evaluator, bridge, MC record and resource lookups.
        /// </summary>
        private readonly INcpStorage _ncpStorage;
        private readonly IScriptContextFactory _scriptContextFactory;
        /// <summary>
        /// Injected into every context as the global "NCP".
        /// </summary>
        private readonly INativeBridge _nativeBridge;
     
        /// <summary>
        /// Constructor for the NCP Evaluator
        /// </summary>
        /// <param name="ncpStorage"> NCP Storage</param>
        /// <param name="scriptContextFactory">Script Context Factory instance</param>
        /// <param name="nativeBridge">Native Bridge Instance</param>
        public NcpEvaluator(INcpStorage ncpStorage
		    , IScriptContextFactory scriptContextFactory 
		    ,INativeBridge nativeBridge)
        {
            _ncpStorage = ncpStorage;
            _scriptContextFactory = scriptContextFactory;
            _nativeBridge = nativeBridge;
        }

        /// <summary>
        /// Execute a function in the evaluator
        /// </summary>
        /// <param name="evaluatorName">Evaluator Name</param>
        /// <param name="evaluatorVersion">Evaluator Version</param>
        /// <param name="api">Function to Execute</param>
        /// <param name="args">Arguments in the form ["source"] where source is the type name registered in JS</param>
        /// <param name="messageId">Campaign message id or script message id</param>
        public async Task<Object> ExecuteAsync(string evaluatorName, int evaluatorVersion,  string api, string[] args, string messageId = null)
        {
            Guard.NotNullOrEmpty(evaluatorName, nameof(evaluatorName));
            Guard.NotNullOrEmpty(api, nameof(api));
            // args must be non-null and non-empty.
            Guard.NotNullOrEmpty(args, nameof(args));

            // All content is fetched before a context exists, so a missing evaluator or bridge
            // fails without creating one.
            var evaluatorScriptContent = GetEvaluatorContent(evaluatorName, evaluatorVersion);
            var bridgeScriptContent = GetBridgeContent();
            var entryPointScriptContent = CreateEntryPoint(api);

            // Scripts go to CreateContext in this order: entry point, bridge, optional
            // setMessageId call, then evaluator. The entry point touches Evaluator only when it is
            // called, so it can be loaded first.
            var contextScripts =
                new List<string>
                {
                    entryPointScriptContent,
                    Encoding.UTF8.GetString(bridgeScriptContent)
                };

            if (messageId != null)
            {
                // The message id is always sent with the NONE display context.
                contextScripts.Add(NcpEvaluatorSupport.CreateSetMessageIdScript(messageId, NcpEvaluatorSupport.ContextNone));
            }

            contextScripts.Add(Encoding.UTF8.GetString(evaluatorScriptContent));
            
            var injectedTypes = new (string, object)[] {("NCP", _nativeBridge)};
           
            // Passing CancellationToken.None means context creation cannot be cancelled.
            IScriptContext context = await _scriptContextFactory.CreateContext(injectedTypes, contextScripts.ToArray(), CancellationToken.None);
          
            if (context == null)
            {
                throw new NcpEvaluatorException("Could not get script Context to execute");
            }

            // The completion results come from what Invoke returns, not from the context itself.
            return (await context.Invoke(api, args)).GetLastCompletionResults();
        }

        /// <summary>
        /// Execute the NCP scripts in MC archive
        /// Scripts are expected to expose functions
        /// </summary>
        /// <param name="scriptName">Script Name</param>
        /// <param name="messageId">Message Id</param>
        public async Task<Object> ExecuteScriptAsync(string scriptName, string messageId)
        {
            Guard.NotNullOrEmpty(scriptName, nameof(scriptName));
            Guard.NotNullOrEmpty(messageId, nameof(messageId));

            var bridgeScriptContent = Encoding.UTF8.GetString(GetBridgeContent());
            var scriptContent = Encoding.UTF8.GetString(GetScriptContent(scriptName, messageId));
            // No entry point and no evaluator are loaded. The message's script runs afterwards,
            // through Execute.
            var contextScripts = new[]
            {
                bridgeScriptContent,
                NcpEvaluatorSupport.CreateSetMessageIdScript(messageId, NcpEvaluatorSupport.ContextNone)
            };
                
            var injectedTypes = new (string, object)[] {("NCP", _nativeBridge)};
           
            IScriptContext context = await _scriptContextFactory.CreateContext(injectedTypes, contextScripts, CancellationToken.None);
          
            if (context == null)
            {
                throw new NcpEvaluatorException($"Could not create context for message {messageId} and script {scriptName}");
            }

            // Awaited first, so GetLastCompletionResults reflects this script.
            await context.Execute(scriptContent);
            return context.GetLastCompletionResults();
        }

        private byte[] GetEvaluatorContent(string evaluatorName, int evaluatorVersion)
        {
            var evaluator = _ncpStorage.EvaluatorStorage.GetEvaluator(evaluatorName, evaluatorVersion);
            if (evaluator == null)
            {
               throw new NcpEvaluatorException($"Could not get Evaluator for the EvaluatorName {evaluatorName} EvaluatorVersion {evaluatorVersion}");
                
            }
            return evaluator.Data;
        }

        private byte[] GetBridgeContent()
        {
            var bridge = _ncpStorage.BridgeStorage.GetBridge();
            if (bridge == null)
            {
               throw new NcpEvaluatorException("Could not get bridge");
            }
            return bridge.Data;
        }

        private byte[] GetScriptContent(string scriptName, string messageId)
        {
            // The record supplies the campaign id and content version used to locate the resource.
            var messageCampaignRecord = _ncpStorage.MCRecord.GetMCRecord(messageId);
            if (messageCampaignRecord == null)
            {
                throw new NcpEvaluatorException($"MCRecord not found for {messageId}");
            }
            
            var resource = _ncpStorage.ResourceStorage.GetResource(messageCampaignRecord.MessageCampaignId, messageId, messageCampaignRecord.MessageContentVersion);
            if (resource == null)
            {
                throw new NcpEvaluatorException($"resource not found for message {messageId}");
            }

            // Entries are matched by exact, case-sensitive name, and the first match is used.
            var content = resource.Payload.FirstOrDefault(x => x.Item1 == scriptName);
            if (content.Item2 == null)
            {
                throw new NcpEvaluatorException($"Script {scriptName} not found in resources for message {messageId}");
            }
            
            return content.Item2;
        }

        /// <summary>
        /// For api "executeMCRecord" this gives "function executeMCRecord(n,c){return(new
        /// Evaluator).executeMCRecord(n,c)}". The api text is inserted verbatim, so it must be a
        /// valid JavaScript identifier.
        /// </summary>
        private string CreateEntryPoint(string api)
        {
            var contentBuilder = new StringBuilder();
            contentBuilder.Append("function ");
            contentBuilder.Append(api);
            contentBuilder.Append("(n,c){return(new Evaluator).");
            contentBuilder.Append(api);
            contentBuilder.Append("(n,c)}");
            return contentBuilder.ToString();
        }
    }

    /// <summary>
    /// Thrown by NcpEvaluator when content, a record or a script context cannot be obtained.
    /// </summary>
    public class NcpEvaluatorException : Exception
    {
        public NcpEvaluatorException (string reason):base(reason)
        {

        }
    }
}
