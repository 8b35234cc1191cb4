// Replaces Prism.Core's MVVM helpers (Prism.Mvvm): BindableBase and ErrorsContainer<T>.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Prism.Mvvm
{
    public abstract class BindableBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Stores the value and raises PropertyChanged only when it differs from the stored one.
        /// </summary>
        protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
                return false;

            storage = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// A null or empty name tells bindings that every property changed.
        /// </summary>
        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null) =>
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));

        protected virtual void OnPropertyChanged(PropertyChangedEventArgs args) => PropertyChanged?.Invoke(this, args);
    }

    /// <summary>
    /// Validation errors per property for an INotifyDataErrorInfo implementation; every change of a
    /// property's errors is reported through the callback.
    /// </summary>
    public class ErrorsContainer<T>
    {
        private readonly Action<string> _raiseErrorsChanged;
        private readonly Dictionary<string, List<T>> _validationResults = new Dictionary<string, List<T>>();

        public ErrorsContainer(Action<string> raiseErrorsChanged)
        {
            _raiseErrorsChanged = raiseErrorsChanged ?? throw new ArgumentNullException(nameof(raiseErrorsChanged));
        }

        public bool HasErrors => _validationResults.Count != 0;

        /// <summary>
        /// A null name means the errors of the whole object (stored under the empty name).
        /// </summary>
        public IEnumerable<T> GetErrors(string propertyName) =>
            _validationResults.TryGetValue(propertyName ?? string.Empty, out var errors) ? errors : Enumerable.Empty<T>();

        public void SetErrors(string propertyName, IEnumerable<T> newValidationResults)
        {
            var key = propertyName ?? string.Empty;
            var hadErrors = _validationResults.ContainsKey(key);
            var errors = newValidationResults?.ToList() ?? new List<T>();

            if (errors.Count > 0)
            {
                _validationResults[key] = errors;
                _raiseErrorsChanged(propertyName);
            }
            else if (hadErrors)
            {
                _validationResults.Remove(key);
                _raiseErrorsChanged(propertyName);
            }
        }

        public void ClearErrors()
        {
            foreach (var propertyName in _validationResults.Keys.ToList())
                SetErrors(propertyName, Enumerable.Empty<T>());
        }
    }
}
