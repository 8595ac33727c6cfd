namespace Talsara.EventArgs
{
    /// <summary>
    /// Allgemeine Argumentklasse für Wertänderungen
    /// </summary>
    public class ValueChangedEventArgs : System.EventArgs
    {
        /// <summary>
        /// The values are stored as they are passed in; no check is made that they differ, and
        /// either may be null.
        /// </summary>
        public ValueChangedEventArgs(object oldValue, object newValue)
        {
            this.OldValue = oldValue;
            this.NewValue = newValue;
        }

        /// <summary>
        /// Alter Wert
        /// </summary>
        public object OldValue { get; private set; }
        /// <summary>
        /// Neuer Wert
        /// </summary>
        public object NewValue { get; private set; }
    }

    /// <summary>
    /// Allgemeine Argumentklasse für Wertänderungen
    /// </summary>
    public class ValueChangedEventArgs<T> : System.EventArgs
    {
        public ValueChangedEventArgs(T oldValue, T newValue)
        {
            this.OldValue = oldValue;
            this.NewValue = newValue;
        }

        /// <summary>
        /// Alter Wert
        /// </summary>
        public T OldValue { get; private set; }
        /// <summary>
        /// Neuer Wert
        /// </summary>
        public T NewValue { get; private set; }
    }
}
