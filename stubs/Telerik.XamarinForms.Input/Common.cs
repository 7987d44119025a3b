// Stand-in for the Telerik.XamarinForms.Common types that the app's calendars use (Telerik UI for
// Xamarin is not served by any registry here).
using System;

namespace Telerik.XamarinForms.Common
{
    public enum DisplayMode
    {
        None,
        Horizontal,
        Vertical,
        Both
    }

    public class ValueChangedEventArgs<T> : EventArgs
    {
        public ValueChangedEventArgs(T oldValue, T newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public T OldValue { get; }
        public T NewValue { get; }
    }
}
