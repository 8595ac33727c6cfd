namespace Talsara.Units
{
    /// <summary>
    /// Function for converting one amount to another.
    /// </summary>
    public delegate Amount ConversionFunction(Amount originalAmount);
}
