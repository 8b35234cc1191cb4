/*
 * Exposes a read-only CloseCtaUsed flag and a settable IsCloseForced flag.
 */
namespace Dalrotia.Spotlight.UI.Application.Messaging.ViewModels
{
    public interface IOnlyCtaClosable
    {
        bool CloseCtaUsed { get; }

        bool IsCloseForced { get; set; }
    }
}
