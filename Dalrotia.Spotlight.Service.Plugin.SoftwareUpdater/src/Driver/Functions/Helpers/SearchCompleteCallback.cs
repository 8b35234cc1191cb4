namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Driver.Functions.Helpers
{
    using WUApiLib;

    /// <summary>
    /// Completion callback handed to the agent's asynchronous search. The driver manager polls the
    /// search job for completion, so nothing is done when the agent calls it.
    /// </summary>
    internal sealed class SearchCompleteCallback : ISearchCompletedCallback
    {
        public void Invoke(ISearchJob searchJob, ISearchCompletedCallbackArgs callbackArgs)
        {
        }
    }
}
