using System.Windows;
using System.Windows.Automation.Peers;

namespace Dalrotia.Spotlight.UI.Styles.AutomationPeers
{
    /// <summary>
    /// A group peer for a layout container. With IsVisibleToUiAutomation off the element is left
    /// out of the control and content views of UI Automation, while its children stay reachable.
    /// </summary>
    public class GroupAutomationPeer : FrameworkElementAutomationPeer
    {
        public GroupAutomationPeer(FrameworkElement owner) : base(owner)
        {
        }

        public bool IsVisibleToUiAutomation { get; set; } = true;

        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Group;
        }

        protected override string GetClassNameCore()
        {
            return Owner.GetType().Name;
        }

        protected override bool IsControlElementCore()
        {
            return IsVisibleToUiAutomation;
        }

        protected override bool IsContentElementCore()
        {
            return IsVisibleToUiAutomation;
        }
    }
}
