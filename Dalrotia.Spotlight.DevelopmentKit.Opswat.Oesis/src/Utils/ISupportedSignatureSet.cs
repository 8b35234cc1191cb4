namespace Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Utils
{
    /// <summary>
    /// Whether the SDK's patch database supports a product signature.
    /// </summary>
    public interface ISupportedSignatureSet
    {
        bool IsSupported(int signature);
    }

    /// <summary>
    /// Drops the known signatures so that the next check reads them from the SDK again.
    /// </summary>
    public interface ISupportedSignatureCache
    {
        void Invalidate();
    }
}
