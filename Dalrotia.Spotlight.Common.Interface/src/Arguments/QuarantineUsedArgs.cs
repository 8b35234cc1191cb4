using System;
using Dalrotia.Spotlight.Common.Interface.Issues;

namespace Dalrotia.Spotlight.Common.Interface.Arguments
{
    /// <summary>
    /// Deleted and Restored count items; Result is the outcome of the whole operation.
    /// </summary>
    [Serializable]
    public class QuarantineUsedArgs : DefaultArgs
    {
        public QuarantineUsedType QuarantineType { get; set; }
        public int Deleted { get; set; }
        public int Restored { get; set; }
        public OperationResult Result { get; set; }
    }
}
