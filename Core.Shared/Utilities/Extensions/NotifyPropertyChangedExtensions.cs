/*
 * Subscribes a PropertyChanged handler that passes on only one property's changes. Returns a
 * DisposableAction whose Dispose removes that handler.
 */
using System;
using System.ComponentModel;
using Core.Shared.Utilities.Dispose;

namespace Core.Shared.Utilities.Extensions
{
    public static class NotifyPropertyChangedExtensions
    {
        /// <summary>
        /// Calls action whenever the property changes, until the returned object is disposed.
        /// </summary>
        public static IDisposable AssociatePropertyChanged(this INotifyPropertyChanged source, string propertyName, Action<PropertyChangedEventArgs> action)
        {
            void OnPropertyChanged(object sender, PropertyChangedEventArgs eventArgs)
            {
                // The comparison is exact and case-sensitive. An event with a null or empty name,
                // which means all properties changed, does not reach action.
                if (eventArgs.PropertyName == propertyName)
                {
                    action(eventArgs);
                }
            }

            // The two-argument constructor subscribes immediately. Disposing unsubscribes once,
            // because DisposableAction clears its action after the first call.
            return new DisposableAction(() => source.PropertyChanged += OnPropertyChanged,
                                        () => source.PropertyChanged -= OnPropertyChanged);
        }
    }
}
