/*
 * Wraps a generic relay command with display metadata: an icon URI, resource keys for header and
 * tooltip, and an optional function that turns those keys into shown text. LocalizedHeader and
 * LocalizedTooltip are computed on every read, so a new provider or key takes effect on the next
 * read.
 */
using System;
using Talsara.UI.Commands;

namespace Talsara.Wpf
{
    public class AdvancedRelayCommand<T> : RelayCommand<T>, IAdvancedCommand
    {
        public AdvancedRelayCommand(Action<T> oExecute)
            : base(oExecute)
        {
        }
        
        public AdvancedRelayCommand(Action<T> oExecute, Predicate<T> oCanExecute)
            : base(oExecute, oCanExecute)
        {
            if (oExecute == null)
                throw new ArgumentNullException("oExecute");
        }

        public string IconUri { get; set; }
        public string HeaderResourceKey { get; set; }
        public string TooltipResourceKey { get; set; }
        public Func<string, string> LocalizationProvider { get; set; }

        public string LocalizedHeader
        {
            get
            {
                // With no provider the key itself is returned, so a null key yields null.
                if (LocalizationProvider is null)
                    return HeaderResourceKey;

                return LocalizationProvider(HeaderResourceKey);
            }
        }

        public string LocalizedTooltip
        {
            get
            {
                if (LocalizationProvider is null)
                    return TooltipResourceKey;

                return LocalizationProvider(TooltipResourceKey);
            }
        }
    }
}
