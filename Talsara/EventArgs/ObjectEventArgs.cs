namespace Talsara.EventArgs
{
    /// <summary>
    /// Event Argumente für ein Objekt
    /// </summary>
    public class ObjectEventArgs : System.EventArgs
    {
        /// <summary>
        /// Object can only be set through the constructor, so handlers cannot replace it. The
        /// object it points to can still be changed.
        /// </summary>
        public ObjectEventArgs(object @object)
        {
            Object = @object;
        }

        /// <summary>
        /// Objekt (Lease etc.)
        /// </summary>
        public object Object { get; private set; }
    }

    /// <summary>
    /// Event Argumente für ein spezifisches Objekt
    /// </summary>
    public class ObjectEventArgs<T> : System.EventArgs
    {
        public ObjectEventArgs(T @object)
        {
            Object = @object;
        }

        /// <summary>
        /// Objekt (Lease etc.)
        /// </summary>
        public T Object { get; private set; }
    }

    /// <summary>
    /// Event Argumente für ein spezifisches Objekt
    /// </summary>
    public class ObjectEventArgs<TFirst, TSecond> : System.EventArgs
    {
        public ObjectEventArgs(TFirst first, TSecond second)
        {
            First = first;
            Second = second;
        }

        /// <summary>
        /// Erstes OBjekt
        /// </summary>
        public TFirst First { get; private set; }
        /// <summary>
        /// Zweites Objekt
        /// </summary>
        public TSecond Second { get; private set; }
    }
}
