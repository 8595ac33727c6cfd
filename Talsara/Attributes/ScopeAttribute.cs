using System;
using System.Collections.Generic;

namespace Talsara.Attributes
{
    /// <summary>
    /// Provides scope support for specific properties within an object. Provides type
    /// safe approach to use scopes and works in conjuction with non static scopes.
    /// 
    /// Class: non-static 
    /// Field: non-static
    /// 
    /// Can be used every way <see cref="System.Diagnostics.TraceSwitch"/> can be used:
    /// <see href="http://msdn.microsoft.com/en-us/library/system.diagnostics.traceswitch.aspx"/>
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class ScopeAttribute : Attribute
    {
        /// <summary>
        /// Several scope names may be given; with none, Scopes is an empty list.
        /// </summary>
        public ScopeAttribute(params string[] scopes)
        {
            // The names are copied into a new list, so later changes to the argument array do not
            // affect Scopes.
            this.Scopes = new List<string>(scopes);
        }
        /// <summary>
        /// The setter is private; the list contents can still be changed through Add and Remove.
        /// </summary>
        public List<string> Scopes { get; private set; }
    }
}
