/*
 * Value kinds tagged with Scope names: None carries only "All", and Double, Range and String also
 * carry "Standard".
 */
using Talsara.Attributes;

namespace VeldaZo.Enums
{
    public enum ValueType
    {
        [Scope(new[] { "All" })]
        None = 0,
        [Scope(new[] { "All", "Standard" })]
        Double = 1,
        [Scope(new[] { "All", "Standard" })]
        Range,
        [Scope(new[] { "All", "Standard" })]
        String,
    }
}
