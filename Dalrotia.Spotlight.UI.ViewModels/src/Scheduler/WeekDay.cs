using System;
using Dalrotia.Spotlight.Common.Interface;

namespace Dalrotia.Spotlight.UI.ViewModels.Scheduler
{
    /// <summary>
    /// One day of the week offered by a scheduler; changing its selection calls back the owner.
    /// </summary>
    public sealed class WeekDay
    {
        private readonly ITranslator _translation;
        private readonly Action _selectionChanged;
        private bool _isSelected;

        public WeekDay(ITranslator translation, DayOfWeek day, bool isSelected, Action selectionChanged)
        {
            _translation = translation;
            Day = day;
            _isSelected = isSelected;
            _selectionChanged = selectionChanged;
        }

        public DayOfWeek Day { get; }

        /// <summary>
        /// The day's full name in the current UI language.
        /// </summary>
        public string LongDay => _translation.CurrentLanguage.DateTimeFormat.GetDayName(Day);

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (_isSelected == value)
                {
                    return;
                }

                _isSelected = value;
                _selectionChanged?.Invoke();
            }
        }
    }
}
