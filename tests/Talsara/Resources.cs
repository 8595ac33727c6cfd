namespace Lie.Tests.TalsaraTests
{
    /// <summary>
    /// Resource type of the test assembly, found by LocalizationHelper under the default
    /// dictionary name "Resources" (strings in Resources.resx).
    /// </summary>
    internal class Resources
    {
    }
}
