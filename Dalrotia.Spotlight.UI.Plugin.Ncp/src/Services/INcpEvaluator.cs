/*
 * Contract for running a script against a record: Initialize yields a MessageId, which
 * ExecuteAsync pairs with a script to get a typed result.
 */
using System.Threading.Tasks;
using Dalrotia.Functional;
using Dalrotia.Oxygen.Ncp.Db;
using Dalrotia.Spotlight.UI.Common.Ncp.Data;

namespace Dalrotia.Spotlight.UI.Plugin.Ncp.Services
{
    public interface INcpEvaluator
    {
        MessageId Initialize(MCRecordData record);

        Task<T> ExecuteAsync<T>(MessageId messageId, EvaluatorScript script);
    }
}
