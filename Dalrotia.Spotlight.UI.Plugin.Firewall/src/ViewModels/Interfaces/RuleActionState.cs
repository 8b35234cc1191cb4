/*
 * Tracks a rule action being edited against its original value and classifies each change. A
 * change back to the original is Applied, a change to Allow is Unconfirmed, and any other change
 * is Applying.
 */
using Dalrotia.Spotlight.Plugin.Firewall.Common.Common;
using Prism.Mvvm;

namespace Dalrotia.Spotlight.UI.Plugin.Firewall.ViewModels.Interfaces
{
    public class RuleActionState : BindableBase
    {
        private RuleAction _value;
        private ValueState _state;

        public RuleActionState(RuleAction value)
        {
            Value = value;
            OriginalValue = value;
            _state = ValueState.Applied;
        }

        /// <summary>
        /// Order matters: IsConfirmed compares with &gt;=, so Applying and Applied count as
        /// confirmed and only Unconfirmed does not.
        /// </summary>
        enum ValueState
        {
            Unconfirmed,
            Applying,
            Applied,
        }

        public RuleAction Value
        {
            get => _value;
            set
            {
                if (value == _value)
                    return;

                // The state is set before SetProperty raises its notification, so handlers see the
                // new state.
                if (value == OriginalValue)
                    _state = ValueState.Applied;
                else
                    _state = value == RuleAction.Allow ? ValueState.Unconfirmed : ValueState.Applying;

                SetProperty(ref _value, value);
            }
        }

        public bool IsConfirmed => _state >= ValueState.Applying;

        public bool IsApplied => _state == ValueState.Applied;

        private RuleAction OriginalValue { get; }

        public void Reset()
        {
            Value = OriginalValue;
        }
    }
}
