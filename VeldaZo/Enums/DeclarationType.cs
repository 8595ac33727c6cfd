/*
 * Declaration kinds tagged with Scope names: None carries only "All", while CoreEpd and
 * BratavikEpd also carry "Default".
 */
using Talsara.Attributes;

namespace VeldaZo.Enums
{
    public enum DeclarationType
    {
        [Scope(new[] { "All" })]
        None = 0,
        [Scope(new[] { "All", "Default" })]
        CoreEpd = 1,
        [Scope(new[] { "All", "Default" })]
        BratavikEpd,
    }
}
