using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace DTCOTimer.Core
{
    /// <summary>
    /// Keeps property values by name and raises PropertyChanged when a set changes one.
    /// </summary>
    public abstract class Bindable : INotifyPropertyChanged
    {
        private readonly ConcurrentDictionary<string, object> _values = new ConcurrentDictionary<string, object>();

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Returns the stored value, or the default while nothing has been set.
        /// </summary>
        protected T Get<T>(T defaultValue, [CallerMemberName] string propertyName = null)
        {
            return _values.TryGetValue(propertyName, out var value) ? (T)value : defaultValue;
        }

        /// <summary>
        /// Returns the stored value; on first read the default is made once and kept.
        /// </summary>
        protected T Get<T>(Func<T> defaultValue, [CallerMemberName] string propertyName = null)
        {
            return (T)_values.GetOrAdd(propertyName, _ => defaultValue());
        }

        protected void Set<T>(T value, [CallerMemberName] string propertyName = null)
        {
            if (_values.TryGetValue(propertyName, out var old) && Equals(old, value))
            {
                return;
            }

            _values[propertyName] = value;
            OnPropertyChanged(propertyName);
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
