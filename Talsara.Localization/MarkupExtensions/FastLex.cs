/*
 * Markup extension that holds a key string and refreshes its dependent elements when the key
 * changes through Key or when LocalizationHelper.LocalizationChanged fires. The constructor
 * subscribes via EventHandlerUtils.MakeWeak and passes it a lambda that removes the wrapped
 * handler from that event.
 */
using System;
using System.ComponentModel;
using System.Windows.Markup;
using Talsara.EventArgs;
using Talsara.LeakPrevention;
using Talsara.Wpf.MarkupExtensions;

namespace Talsara.Localization.MarkupExtensions
{
    [ContentProperty("ResourceIdentifierKey")]
    public sealed class FastLex : CustomBinding<FastLexLink>
    {
        private string key;


    	public FastLex()
            : base()
    	{
            LocalizationHelper.LocalizationChanged +=
                EventHandlerUtils.MakeWeak<ObjectEventArgs<System.Globalization.CultureInfo>>(
                    this.HandleLocalizationChanges,
                    eh => LocalizationHelper.LocalizationChanged -= eh);
    	}
        public FastLex(string key)
            : this()
        {
            this.Key = key;
        }

        ~FastLex()
        {
            this.Dispose(false);
        }

        /// <summary>
        /// Gets or sets the localization key of the string to display.
        /// </summary>
        /// <value>The selected localization key.</value>
        public string Key
        {
            get { return this.key; }
            set
            {
                // Equal keys return early, so assigning the same value does not trigger a refresh.
                if (this.key == value)
                {
                    return;
                }
                this.key = value;
                this.UpdateAllDependentElements();
            }
        }
        /// <summary>
        /// Gets or sets the localization key of the string to display.
        /// </summary>
        /// <value>The selected localization key.</value>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string ResourceIdentifierKey
        {
            get
            {
                // Returns "(null)" instead of null when no key is set, while ToString still uses
                // the raw field.
                return this.key ?? "(null)";
            }
            set
            {
                // Unlike Key, this writes the field directly, so no dependent elements are updated
                // here.
                this.key = value;
            }
        }

        public bool Uppercase { get; set; }
        public Type TargetType { get; set; }

        public override string ToString()
        {
            // With a null key this yields just "Loc:", because string concatenation treats null as
            // empty.
            return "Loc:" + this.key;
        }

        private void HandleLocalizationChanges(object sender, ObjectEventArgs<System.Globalization.CultureInfo> e)
        {
            this.UpdateAllDependentElements();
        }
    }
}
