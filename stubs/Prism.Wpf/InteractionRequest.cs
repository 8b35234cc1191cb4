// Replaces the namespace of Prism.Wpf's interaction requests (Prism.Interactivity.InteractionRequest) that 023's firewall view model imports; it uses none of its types, so the namespace holds only an internal mark that makes it exist.
namespace Prism.Interactivity.InteractionRequest
{
    internal static class NamespaceMark
    {
    }
}
