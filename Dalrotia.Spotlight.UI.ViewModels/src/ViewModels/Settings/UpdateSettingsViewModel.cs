/*
 * Lets the user choose how often antivirus updates recur from five fixed intervals. It translates
 * between the enum shown in the UI and the TimeSpan the settings service stores under
 * AntivirusGeneral. At construction the stored span is read and mapped back to its enum entry; a
 * failed read, or a span that matches no entry, gives the two-hour default. The command writes the
 * chosen interval's span and updates RecurrenceInterval only when the service reports success.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Input;
using DryIocAttributes;
using Prism.Commands;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.UI.Common.Settings;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Functional;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Settings
{
    [Export]
    [Reuse(ReuseType.Transient)]
    public class UpdateSettingsViewModel : ViewModel
    {
        private readonly ISettingsServiceClient _client;

        /// <summary>
        /// Used in both directions; the reverse lookup in InitRecurrenceInterval relies on each
        /// span appearing once.
        /// </summary>
        private readonly Dictionary<AntivirusUpdateRecurrenceInterval, TimeSpan> _frequencyMap =
            new Dictionary<AntivirusUpdateRecurrenceInterval, TimeSpan>
            {
                { AntivirusUpdateRecurrenceInterval.Minutes30, TimeSpan.FromMinutes(30) },
                { AntivirusUpdateRecurrenceInterval.Minutes60, TimeSpan.FromMinutes(60) },
                { AntivirusUpdateRecurrenceInterval.Hours2, TimeSpan.FromHours(2) },
                { AntivirusUpdateRecurrenceInterval.Hours6, TimeSpan.FromHours(6) },
                { AntivirusUpdateRecurrenceInterval.Hours12, TimeSpan.FromHours(12) },
            };

        private readonly AntivirusUpdateRecurrenceInterval _defaultRecurrenceInterval =
            AntivirusUpdateRecurrenceInterval.Hours2;

        public UpdateSettingsViewModel(ISettingsServiceClient client)
        {
            _client = client;
            InitRecurrenceInterval();
        }

        public AntivirusUpdateRecurrenceInterval RecurrenceInterval
        {
            get => GetProperty<AntivirusUpdateRecurrenceInterval>();
            set => SetProperty(value);
        }

        /// <summary>
        /// A new command instance is created on every read of this property.
        /// </summary>
        public ICommand ModifyRecurrenceIntervalCommand => new DelegateCommand<object>(
            frequency => { ModifyRecurrenceInterval(frequency); });

        private void InitRecurrenceInterval()
        {
            var result = _client.GetSetting<TimeSpan>(
                new GetSettingArgs
                {
                    SettingsProviderKey = "AntivirusGeneral",
                    Name = "UpdateRecurrenceInterval"
                });

            if (result.Response != EResponse.Success)
            {
                RecurrenceInterval = _defaultRecurrenceInterval;
                return;
            }

            // The cast to the nullable enum lets FirstOrDefault return null when no span matches,
            // so ?? picks the default; without it the result would be the enum's zero value. For
            // example, a stored 45 minutes becomes Hours2.
            RecurrenceInterval =
                _frequencyMap
                    .Where(map => map.Value == result.Value)
                    .Select(map => (AntivirusUpdateRecurrenceInterval?)map.Key)
                    .FirstOrDefault() ?? _defaultRecurrenceInterval;
        }

        private void ModifyRecurrenceInterval(object value)
        {
            // A null parameter is ignored and no service call is made.
            if (value == null)
            {
                return;
            }

            // The unboxing cast throws if the command parameter is not this enum type.
            var frequency = (AntivirusUpdateRecurrenceInterval) value;
            // A value missing from the table writes the two-hour span, while RecurrenceInterval
            // below is still set to the given value.
            var recurrenceSpan = _frequencyMap.TryGetValue(frequency, out var span)
                ? span
                : _frequencyMap[_defaultRecurrenceInterval];

            var response = _client.SetSetting(
                new SetSettingArgs<TimeSpan>
                {
                    SettingsProviderKey = "AntivirusGeneral",
                    Name = "UpdateRecurrenceInterval",
                    Value = recurrenceSpan
                });

            // On any other response the property keeps its previous value.
            if (response.Response == EResponse.Success)
            {
                RecurrenceInterval = frequency;
            }
        }
    }
}
