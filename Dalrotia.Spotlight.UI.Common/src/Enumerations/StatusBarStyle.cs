/*
 * Seven distinct status bar styles, None through Custom valued 0 to 6; every name after Custom
 * aliases one of these seven.
 */
namespace Dalrotia.Spotlight.UI.Common.Enumerations
{
    public enum StatusBarStyle
    {
        None,
        Okay,
        Error,
        Warning,
        InProgress,
        Info,
        Custom,
        Safe = Okay,
        SuccessStyle = Okay,
        Green = Okay,
        Red = Error,
        /// <summary>
        /// Default and Unknown both equal None (0), the value an unset field of this type holds.
        /// </summary>
        Default = None,
        Negative = Error,
        NeutralDelight = Info,
        Scan = InProgress,
        ScanWithRecommendedInformation = Info,
        ScanWithoutRecommendation = Okay,
        AlertError = Error,
        Unknown = None,
        Success = Okay,
        ActionNeeded = Warning
    }
}
