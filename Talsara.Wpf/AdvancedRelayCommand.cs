/*
 * Wraps an execute action and an optional can-execute predicate as a relay command that also
 * carries an icon URI and header and tooltip resource keys, turning those keys into display text
 * through a localization function. A per-instance function wins; without one, the static default
 * shared by all instances is used, and if that is null too the raw keys are returned unchanged.
 */
using System;
using Talsara.UI.Commands;

namespace Talsara.Wpf
{
    public class AdvancedRelayCommand : RelayCommand, IAdvancedCommand
    {
        /// <summary>
        /// Hands the base command a null can-execute predicate.
        /// </summary>
        public AdvancedRelayCommand(Action oExecute)
            : base(oExecute, null)
        {
        }
        public AdvancedRelayCommand(Action oExecute, Func<bool> oCanExecute)
            : base(oExecute, oCanExecute)
        {
            // Rejects a null action, but only after the base constructor has already received it.
            if (oExecute == null)
                throw new ArgumentNullException("oExecute");
        }

        public string IconUri { get; set; }

        public string HeaderResourceKey { get; set; }
        public string TooltipResourceKey { get; set; }

        public Func<string, string> LocalizationProvider
        {
            // Assigning null to the instance provider makes this getter fall back to the shared
            // static default again.
            get { return this.localizationProvider ?? DefaultLocalizationProvider; }
            set { this.localizationProvider = value; }
        }
        public string LocalizedHeader
        {
            get
            {
                return this.LocalizationProvider == null
                    ? HeaderResourceKey
                    : this.LocalizationProvider(HeaderResourceKey);
            }
        }
        public string LocalizedTooltip
        {
            get
            {
                return this.LocalizationProvider == null
                    ? TooltipResourceKey
                    : this.LocalizationProvider(TooltipResourceKey);
            }
        }

        /// <summary>
        /// Read on every access, so changing it at runtime changes the text of every command that
        /// has no instance provider.
        /// </summary>
        public static Func<string, string> DefaultLocalizationProvider { get; set; }

        #region Private 

        private Func<string, string> localizationProvider;

        #endregion
    }
}
