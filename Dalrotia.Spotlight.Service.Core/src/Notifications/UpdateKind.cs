/*
 * Lists notification update kinds, Add, Skip and Remove; Add is zero and the default.
 */
namespace Dalrotia.Spotlight.Service.Core.Notifications
{
    public enum UpdateKind
    {
        Add,

        Skip,

        Remove
    }
}
