/*
 * Ignore condition for the file-signature-verification provider name, whose IsMet always returns
 * true and which has no state or dependencies.
 */
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Worker.CrashCollector
{
    [ExportEx(typeof(IProviderIgnoreCondition))]
    internal class FileSignatureVerificationIgnoreCondition : IProviderIgnoreCondition
    {
        public string ProviderName => ProviderNames.FileSignatureVerification;

        public bool IsMet()
        {
            return true;
        }
    }
}
