namespace Talsara.EventArgs
{
    /// <summary>
    /// Eventargumente für Resultate
    /// </summary>
    /// <typeparam name="TResult">Ergebnistyp</typeparam>
    public class FuncEventArgs<TResult> : System.EventArgs
    {
        /// <summary>
        /// Ergebnis (Lease/Vertrag)
        /// </summary>
        public TResult Result { get; set; }
    }

    /// <summary>
    /// Eventargumente für Parameter und Resultate
    /// </summary>
    public class FuncEventArgs<TResult, TParam1> : FuncEventArgs<TResult>
    {
        public FuncEventArgs(TParam1 param1)
        {
            Param1 = param1;
        }

        /// <summary>
        /// Parameter
        /// </summary>
        public TParam1 Param1 { get; set; }
    }

    /// <summary>
    /// Each arity derives from the previous one, so a handler written for fewer parameters also
    /// accepts these arguments.
    /// </summary>
    public class FuncEventArgs<TResult, TParam1, TParam2> : FuncEventArgs<TResult, TParam1>
    {
        public FuncEventArgs(TParam1 param1, TParam2 param2)
            : base(param1)
        {
            Param2 = param2;
        }

        /// <summary>
        /// Parameter 2
        /// </summary>
        public TParam2 Param2 { get; set; }
    }

    public class FuncEventArgs<TResult, TParam1, TParam2, TParam3> : FuncEventArgs<TResult, TParam1, TParam2>
    {
        public FuncEventArgs(TParam1 param1, TParam2 param2, TParam3 param3)
            : base(param1, param2)
        {
            Param3 = param3;
        }

        /// <summary>
        /// Parameter 3
        /// </summary>
        public TParam3 Param3 { get; set; }
    }
}
