/*
 * Tells the inbox state service that a window has closed by calling NotifyClosed on each Closed
 * event of the attached window.
 */
using System;
using System.Windows;
using Dalrotia.Spotlight.Common.Interface.Services;
using Microsoft.Xaml.Behaviors;
using Prism.Ioc;

namespace Dalrotia.Spotlight.UI.Plugin.Inbox.Window.Behaviors
{
    internal sealed class NotifyInboxWindowClosedBehavior : Behavior<System.Windows.Window>
    {
        /// <summary>
        /// The client is resolved through Prism's ContainerLocator when the behavior is
        /// constructed, so the container must be set up before then.
        /// </summary>
        private readonly IInboxStateServiceClient _stateService = ContainerLocator.Container.Resolve<IInboxStateServiceClient>();

        protected override void OnAttached()
        {
            AssociatedObject.Closed += NotifyClosed;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.Closed -= NotifyClosed;
        }

        private void NotifyClosed(object sender, EventArgs eventArgs) => _stateService.NotifyClosed();
    }
}
