namespace Talsara.Wpf.Controls.Tools
{
    /// <summary>
    /// Kind of a value, telling <see cref="ValueTypedTemplateSelector"/> which template shows it.
    /// </summary>
    public enum ValueType
    {
        Default,
        Localized,
        Weight,
        Length,
        Currency
    }

    /// <summary>
    /// A value that tells its <see cref="ValueType"/>.
    /// </summary>
    public interface IValueTyped
    {
        ValueType ValueType { get; }
    }
}
