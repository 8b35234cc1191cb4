/*
 * A border for the window title bar that never takes keyboard focus and reports itself to UI
 * Automation as a title bar control.
 */
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace Dalrotia.Spotlight.Core.Ui.TitleBar
{
    public sealed class TitleBarBorder : Border
    {
        public TitleBarBorder()
        {
            Focusable = false;
        }

        protected override AutomationPeer OnCreateAutomationPeer() => new TitleBarAutomationPeer(this);

        private class TitleBarAutomationPeer : FrameworkElementAutomationPeer
        {
            public TitleBarAutomationPeer(FrameworkElement owner) : base(owner) { }

            /// <summary>
            /// Reporting TitleBar and counting as a control element lets accessibility tools list
            /// this region in the control view.
            /// </summary>
            protected override AutomationControlType GetAutomationControlTypeCore() => AutomationControlType.TitleBar;

            protected override bool IsControlElementCore() => true;
        }
    }
}
