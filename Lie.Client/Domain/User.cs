/*
 * Exposes a display name that always returns the same fixed string.
 */
using Talsara.UI;

namespace Lie.Client.Domain
{
    public class User : ObservableObject
    {
        public string DisplayName
        {
            get
            {
                return "Erika Beispiel";
            }
        }
    }
}
