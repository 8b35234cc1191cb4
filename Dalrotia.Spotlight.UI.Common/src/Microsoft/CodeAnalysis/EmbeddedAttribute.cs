/*
 * Declares an empty, internal, sealed attribute type that carries no data or behavior.
 */
namespace Microsoft.CodeAnalysis
{
    internal sealed class EmbeddedAttribute : System.Attribute
    {
    }
}
