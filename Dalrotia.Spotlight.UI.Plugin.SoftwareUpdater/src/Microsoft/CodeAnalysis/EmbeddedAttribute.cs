/*
 * Empty sealed marker attribute, internal to this assembly, with no data or behavior.
 */
using System;

namespace Microsoft.CodeAnalysis
{
    internal sealed class EmbeddedAttribute : Attribute
    {
    }
}
