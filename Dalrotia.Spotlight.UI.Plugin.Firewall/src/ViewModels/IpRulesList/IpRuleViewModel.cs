/*
 * Row view model for one IP rule. It copies the id, address, last-modified time and action from an
 * IpRule. RuleActionState carries the editable action, while the other values stay as constructed.
 */
using System;
using System.Reactive.Subjects;
using Dalrotia.Spotlight.Plugin.Firewall.Common.Common;
using Dalrotia.Spotlight.UI.Plugin.Firewall.ViewModels.Interfaces;
using DryIocAttributes;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;

namespace Dalrotia.Spotlight.UI.Plugin.Firewall.ViewModels.IpRulesList
{
    internal sealed class IpRuleViewModel : BindableBase, IIpRuleViewModel
    {
        private RuleActionState _currentRuleAction;

        public IpRuleViewModel(IpRule rule)
        {
            RuleId = rule.Id;
            IpAddress = rule.IpAddress;
            LastModified = rule.LastModified;
            // OriginalLastModified starts equal to LastModified and is the only one of the two
            // that can change later.
            OriginalLastModified = rule.LastModified;
            RuleActionState = new RuleActionState(rule.RuleAction);
            IsBlockedOnce = rule.RuleAction == RuleAction.BlockOnce;
        }

        public string RuleId { get; }

        public string IpAddress { get; }

        public DateTime LastModified { get; }

        public DateTime OriginalLastModified { get; private set; }

        public bool IsBlockedOnce { get; }

        public RuleActionState RuleActionState
        {
            get => _currentRuleAction;
            private set => SetProperty(ref _currentRuleAction, value);
        }

        /// <summary>
        /// Overwrites OriginalLastModified and returns the same instance, not a copy, so calls can
        /// be chained.
        /// </summary>
        public IIpRuleViewModel WithOriginalLastModified(DateTime lastModified)
        {
            OriginalLastModified = lastModified;
            return this;
        }

        /// <summary>
        /// Only LastModified is re-raised, letting its bound display be formatted again.
        /// </summary>
        public void RaiseTranslatablePropertiesChanged()
        {
            base.RaisePropertyChanged(nameof(LastModified));
        }
    }
}
