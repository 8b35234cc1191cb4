/*
 * Maps a CloseReason to the command string reported for it: UserClosing gives "x-close" and
 * UserClosingSecondary gives "secondary-close".
 */
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Notifications;

namespace Dalrotia.Spotlight.Common.Utils.Notifications
{
    public static class CloseReasonToCommandConverter
    {
        public static Maybe<string> Convert(CloseReason closeReason)
        {
            switch (closeReason)
            {
                case CloseReason.UserClosing:
                    return "x-close";

                case CloseReason.UserClosingSecondary:
                    return "secondary-close";

                // Every other reason, such as LicenseUpdated or Undefined, has no command and
                // yields Maybe.None.
                default:
                    return Maybe.None;
            }
        }
    }
}
