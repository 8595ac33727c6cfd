using System;

namespace Talsara.Units
{
    /// <summary>
    /// Event handler that can be invoked when a unit has to be resolved
    /// </summary>
    public delegate Unit UnitResolveEventHandler(object sender, ResolveEventArgs args);
}
