/*
 * Runs evaluator APIs or named scripts asynchronously, returning an untyped result.
 */
using System.Threading.Tasks;

namespace Dalrotia.Oxygen.Ncp.Evaluator
{
    /// <summary>
    /// Return codes skip 1, and only 0 means success.
    /// </summary>
    public enum NcpEvaluatorReturnCodes
    {
        SUCCESS = 0,
        UNSPECIFIED_ERROR = 2,
        RATELIMIT_ERROR = 3,
    }

    public interface INcpEvaluator
    {

        Task<object> ExecuteAsync(string evaluatorName, int evaluatorVersion, string api, string[] args, string messageId = null);

        Task<object> ExecuteScriptAsync(string scriptName, string messageId);

    }

}
