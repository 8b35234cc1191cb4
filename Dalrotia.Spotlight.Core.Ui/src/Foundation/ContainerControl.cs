/*
 * UserControl base for grouping containers. It never takes keyboard focus and presents itself to
 * UI Automation as a Group, using a private peer that also resolves the group's accessible name.
 */
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace Dalrotia.Spotlight.Core.Ui.Foundation
{
    public class ContainerControl : UserControl
    {
        public static readonly DependencyProperty IsVisibleToNarratorProperty =
            DependencyProperty.Register(nameof(IsVisibleToNarrator), typeof(bool), typeof(ContainerControl));

        public bool IsVisibleToNarrator
        {
            get => (bool)GetValue(IsVisibleToNarratorProperty);
            set => SetValue(IsVisibleToNarratorProperty, value);
        }

        public ContainerControl()
        {
            // Focusable is false so keyboard focus passes to the children instead of stopping on
            // the container.
            Focusable = false;
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            var automationPeer = new GroupAutomationPeer(this);
            var isNamePresent = !string.IsNullOrEmpty(automationPeer.GetAutomationId());
            // The group appears in the control view only when it has an automation id or
            // IsVisibleToNarrator is true; this is decided once, when the peer is created.
            automationPeer.IsVisibleToUiAutomation = isNamePresent || IsVisibleToNarrator;

            return automationPeer;
        }

        private class GroupAutomationPeer : FrameworkElementAutomationPeer
        {
            public bool IsVisibleToUiAutomation { get; set; }

            public GroupAutomationPeer(FrameworkElement owner)
                : base(owner)
            {
            }

            protected override AutomationControlType GetAutomationControlTypeCore()
            {
                return AutomationControlType.Group;
            }

            protected override bool IsControlElementCore()
            {
                return IsVisibleToUiAutomation;
            }

            /// <summary>
            /// The name comes from AutomationProperties.Name, then from the peer of the LabeledBy
            /// element, and is never null.
            /// </summary>
            protected override string GetNameCore()
            {
                var name = AutomationProperties.GetName(Owner);
                if (string.IsNullOrEmpty(name))
                {
                    var peer = GetLabeledByCore();
                    if (peer != null)
                    {
                        name = peer.GetName();
                    }
                }
                return name ?? string.Empty;
            }
        }
    }
}
