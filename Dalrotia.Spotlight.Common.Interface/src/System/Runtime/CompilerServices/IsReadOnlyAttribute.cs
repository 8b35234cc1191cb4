namespace System.Runtime.CompilerServices
{
    using System;
    using System.Runtime.CompilerServices;
    using Microsoft.CodeAnalysis;

#if COMPILERSERVICES_DEBUG_ATTRIBUTES_PUBLIC || COMPILERSERVICES_DEBUG_ATTRIBUTES_EMBEDDED
    public
#else
    internal
#endif
    sealed class IsReadOnlyAttribute : Attribute
    {
        public IsReadOnlyAttribute()
        {
        }
    }
}
