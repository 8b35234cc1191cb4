using System;

namespace Microsoft.CodeAnalysis
{
    /// <summary>
    /// Marker attribute defined in this assembly, because the target framework does not provide it.
    /// </summary>
    internal sealed class EmbeddedAttribute : Attribute
    {
        public EmbeddedAttribute()
        {
        }
    }
}

#pragma warning disable SA1600, SA1625, SA1649, CC0091, CC0021

namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// Used by the compiler to annotate the type of properties and parameters for the
    /// purposes of nullable reference type analysis.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method | AttributeTargets.Interface | AttributeTargets.Delegate, AllowMultiple = false, Inherited = false)]
    internal sealed class NullableContextAttribute : Attribute
    {
        /// <summary>
        /// Holds the nullable context byte given to the constructor for the whole annotated scope.
        /// </summary>
        public readonly byte Flag;

        public NullableContextAttribute(byte e)
        {
            this.Flag = e;
        }
    }

    /// <summary>
    /// Used by the compiler to annotate the type of properties and parameters for the
    /// purposes of nullable reference type analysis.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.GenericParameter, AllowMultiple = false, Inherited = false)]
    internal sealed class NullableAttribute : Attribute
    {
        /// <summary>
        /// One flag per type part in order; the single-byte constructor applies one flag to the
        /// whole type.
        /// </summary>
        public readonly byte[] NullableFlags;

        public NullableAttribute(byte e)
        {
            this.NullableFlags = new[]
            {
                e,
            };
        }

        /// <summary>
        /// Stores the given array as is, so later changes to it show through.
        /// </summary>
        public NullableAttribute(byte[] e)
        {
            this.NullableFlags = e;
        }
    }
}
