/*
 * Possible dialog answers, numbered from None at zero up to No.
 */
namespace Talsara.UI
{
    public enum DialogResult
    {
        None = 0,
        Ok = 1,
        Cancel = 2,
        Yes = 3,
        No = 4
    }
}
