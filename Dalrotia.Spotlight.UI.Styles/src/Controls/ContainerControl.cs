/*
 * A non-focusable UserControl whose GroupAutomationPeer is exposed to UI Automation only when the
 * element has an automation id or IsVisibleToNarrator is set.
 */
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using Dalrotia.Spotlight.UI.Styles.AutomationPeers;

namespace Dalrotia.Spotlight.UI.Styles.Controls
{
    public class ContainerControl : UserControl
    {
        public ContainerControl()
        {
            Focusable = false;
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            var automationPeer = new GroupAutomationPeer(this);
            var withAid = !string.IsNullOrEmpty(automationPeer.GetAutomationId());
            //If we have an Accessibility Id we want to expose this element
            automationPeer.IsVisibleToUiAutomation = withAid || IsVisibleToNarrator;
            return automationPeer;
        }

        public bool IsVisibleToNarrator
        {
            get => (bool) GetValue(IsVisibleToNarratorProperty);
            set => SetValue(IsVisibleToNarratorProperty, value);
        }

        /// <summary>
        /// Registered without metadata, so the default is false and only an automation id exposes
        /// the peer.
        /// </summary>
        public static readonly DependencyProperty IsVisibleToNarratorProperty =
            DependencyProperty.Register("IsVisibleToNarrator", typeof(bool), typeof(ContainerControl));
    }
}
