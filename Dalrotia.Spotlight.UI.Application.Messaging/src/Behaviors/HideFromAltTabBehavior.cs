/*
 * A XAML behavior for a Window that, as soon as it is attached, passes the associated window to a
 * TaskBarHider to hide it from Alt-Tab.
 */
using System.Windows;
using Dalrotia.Spotlight.UI.Application.Messaging.Interfaces;
using Dalrotia.Spotlight.UI.Application.Messaging.Logic;
using Microsoft.Xaml.Behaviors;

namespace Dalrotia.Spotlight.UI.Application.Messaging.Behaviors
{
    /// <summary>
    /// Hides window from Alt-Tab mechanism.
    /// </summary>
    internal class HideFromAltTabBehavior : Behavior<Window>
    {
        /// <summary>
        /// Created directly instead of injected, so each behavior instance has its own hider.
        /// </summary>
        private readonly ITaskBarHider _taskBarHider = new TaskBarHider();

        protected override void OnAttached()
        {
            base.OnAttached();

            _taskBarHider.HideFromAltTab(AssociatedObject);
        }
    }
}
