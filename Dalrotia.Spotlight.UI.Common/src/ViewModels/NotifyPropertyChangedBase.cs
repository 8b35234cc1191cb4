using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Dalrotia.Spotlight.UI.Common.ViewModels
{
    /// <summary>
    /// INotifyPropertyChanged for view models. A property is either kept in its own field
    /// (SetProperty with ref) or in the value store keyed by property name (GetProperty and
    /// SetProperty without ref); either way PropertyChanged is raised only when the value changes.
    /// </summary>
    public abstract class NotifyPropertyChangedBase : INotifyPropertyChanged
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// An empty property name tells bindings that every property changed.
        /// </summary>
        protected void RaiseAllPropertiesChanged()
        {
            RaisePropertyChanged(string.Empty);
        }

        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
            {
                return false;
            }

            storage = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// onChanged runs after PropertyChanged, and only when the value changed.
        /// </summary>
        protected bool SetProperty<T>(ref T storage, T value, Action onChanged, [CallerMemberName] string propertyName = null)
        {
            if (!SetProperty(ref storage, value, propertyName))
            {
                return false;
            }

            onChanged?.Invoke();
            return true;
        }

        /// <summary>
        /// default(T) until the property is first set.
        /// </summary>
        protected T GetProperty<T>([CallerMemberName] string propertyName = null)
        {
            lock (_values)
            {
                return _values.TryGetValue(propertyName, out var value) ? (T)value : default;
            }
        }

        protected bool SetProperty<T>(T value, [CallerMemberName] string propertyName = null)
        {
            lock (_values)
            {
                if (EqualityComparer<T>.Default.Equals(GetProperty<T>(propertyName), value))
                {
                    return false;
                }

                _values[propertyName] = value;
            }

            RaisePropertyChanged(propertyName);
            return true;
        }
    }
}
