namespace Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules
{
    /// <summary>
    /// Error of an SDK call: its return code and the SDK's description of it.
    /// </summary>
    public class OpswatSdkError
    {
        public OpswatSdkError(ReturnCode code, string description)
        {
            Code = code;
            Description = description;
        }

        public ReturnCode Code { get; }

        public string Description { get; }

        public override string ToString()
        {
            return $"{Code} ({(int)Code}): {Description}";
        }

        /// <summary>
        /// Codes that callers test for by meaning.
        /// </summary>
        public static class ErrorCode
        {
            public const ReturnCode ProductNotFound = ReturnCode.ProductNotFound;
        }
    }
}
