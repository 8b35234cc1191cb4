/*
 * Builds the automation child list by walking the visual tree: each UIElement child that yields a
 * peer is added, GroupItem children get a new GenericAutomationPeer so the same walk continues
 * beneath them, and children without a peer are searched further down.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Media;

namespace Dalrotia.Spotlight.UI.Styles.Controls
{
    /// <summary>
    /// Replaces the base children with peers for visual descendants, so elements that would otherwise be
    /// skipped are reached.
    /// </summary>
    public class GenericAutomationPeer : UIElementAutomationPeer
    {
        public GenericAutomationPeer(UIElement owner) : base(owner)
        {
        }

        protected override List<AutomationPeer> GetChildrenCore()
        {
            var children = base.GetChildrenCore();
            // If the base returns null, the null-conditional skips GetChildPeers entirely and null
            // is returned.
            children?.Clear();
            children?.AddRange(GetChildPeers(Owner));
            return children;
        }



        /// <summary>
        /// Depth-first in visual order; on each branch the walk stops at the first element that has
        /// a peer, leaving that peer's own children to it.
        /// </summary>
        private List<AutomationPeer> GetChildPeers(UIElement element)
        {
            var automationPeerList = new List<AutomationPeer>();
            var cnt = VisualTreeHelper.GetChildrenCount(element);
            for (var i = 0; i < cnt; i++)
            {
                if (VisualTreeHelper.GetChild(element, i) is UIElement child)
                {
                    var peer = child is GroupItem
                        ? new GenericAutomationPeer(child)
                        : CreatePeerForElement(child);

                    if (peer != null)
                    {
                        automationPeerList.Add(peer);
                    }
                    else
                    {
                        automationPeerList.AddRange(GetChildPeers(child));
                    }
                }
            }
            return automationPeerList;
        }

    }
}
