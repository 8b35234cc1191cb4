/*
 * Immutable description of the dashboard button: its label, whether it uses primary styling, and
 * an optional action.
 */
using System;
using Dalrotia.Spotlight.UI.Plugin.Dashboard.Models;

namespace Dalrotia.Spotlight.UI.Plugin.Vpn.ViewModels.Dashboard.States
{
    internal class StateCommand
    {
        public StateCommand(ILabel title, bool isPrimary, ActionDescriptor? action = null)
        {
            Title = title;
            IsPrimary = isPrimary;
            Action = action;
        }

        public ILabel Title { get; }

        public bool IsPrimary { get; }

        public ActionDescriptor? Action { get; }

        /// <summary>
        /// The static Equals handles a null Action on either side, so a command without an action
        /// equals only another command without one.
        /// </summary>
        public override bool Equals(object obj) =>
            obj is StateCommand state && Title.Equals(state.Title) && IsPrimary.Equals(state.IsPrimary) && Equals(Action, state.Action);

        public override int GetHashCode() => (Title, IsPrimary, Action).GetHashCode();
    }
}
