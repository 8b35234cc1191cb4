/*
 * Nine distinct notification kinds, valued 0 through 8 in declaration order.
 */
namespace Dalrotia.Spotlight.UI.Common.Enumerations
{
    public enum NotificationType
    {
        Info,
        Warning,
        Error,
        Restart,
        Good,
        Critical,
        SecurityWarning,
        Virus,
        ConfirmationDialog,
        Information = Info,
        RestartRequired = Restart,
        /// <summary>
        /// Success and AllClear both equal Good (4), so each compares equal to it.
        /// </summary>
        Success = Good,
        AllClear = Good,
    }
}
