/*
 * Dialog results: six base values, Ok 0 to Retry 5, many aliases of them, and three further values
 * counted on past Retry.
 */
namespace Dalrotia.Spotlight.UI.Common.EventArgs
{
    public enum ModalDialogResult
    {
        Ok,
        Cancel,
        Yes,
        No,
        Skip,
        Retry,
        Primary = Yes,
        Secondary = No,
        Positive = Yes,
        Negative = No,
        ButtonConfirmed = Yes,
        ButtonClosed = No,
        Restart = Yes,
        Later = No,
        Ignore = Ok,
        OK = Ok,
        Confirmed = Yes,
        /// <summary>
        /// Undefined is 6, GoBack 7 and Tertiary 8, each one above the previous, so none collides
        /// with a base value.
        /// </summary>
        Undefined = Retry + 1,
        GoBack = Undefined + 1,
        Try = Retry,
        Custom1 = Yes,
        Custom2 = No,
        Tertiary = GoBack + 1
    }
}
