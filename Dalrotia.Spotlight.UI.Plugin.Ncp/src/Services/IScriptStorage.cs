/*
 * Supplies script text: a bridge script for each bridge version and named evaluator scripts for
 * each version.
 */
namespace Dalrotia.Spotlight.UI.Plugin.Ncp.Services
{
    public interface IScriptStorage
    {
        string GetBridgeScript(int bridgeVersion);

        string GetEvaluatorScript(string evaluatorName, int evaluatorVersion);
    }
}
