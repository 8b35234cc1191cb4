/*
 * Lists telemetry events. Description attributes hold their display text, and the {0} in
 * CategoryClick is a format placeholder. Unknown and SwuAfterInstallReminderPage carry no
 * description.
 */
namespace Dalrotia.Spotlight.Core.Ui.Telemetry
{
    using System.ComponentModel;

    public enum TelemetryEvent
    {
        Unknown,

        [Description("Spotlight Button Click")]
        ButtonClick,

        [Description("Spotlight {0} Click")]
        CategoryClick,

        [Description("Spotlight Show Popup")]
        ShowPopup,

        SwuAfterInstallReminderPage
    }
}
