namespace Microsoft.CodeAnalysis
{
    using System;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Indicates that the specified symbol was brought into source by 
    /// the 'embedded' keyword.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Interface | AttributeTargets.Delegate)]
    [CompilerGenerated]
    internal sealed class EmbeddedAttribute : Attribute 
    {
    }
}
