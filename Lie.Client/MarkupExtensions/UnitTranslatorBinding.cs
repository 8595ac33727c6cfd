/*
 * Supplies a binding value that shows a localized unit name: the target element's integer
 * DataContext and the current culture's LCID form a key into the units of the edit view model's
 * current document. The link's result is passed through the formula converter's unit formatting.
 * When the localization changes, the binding asks every dependent element to take a new value.
 */
using System.Windows;
using System.Windows.Markup;
using Talsara.EventArgs;
using Talsara.LeakPrevention;
using Talsara.Localization;
using Talsara.Wpf.Behaviors;
using Talsara.Wpf.MarkupExtensions;
using Lie.Client.Converter;
using Lie.Client.ViewModels;
using VeldaZo;

namespace Lie.Client.MarkupExtensions
{
    public class UnitTranslatorBinding : CustomBinding<UnitTranslatorBindingLink>
    {
        #region Constructors
        public UnitTranslatorBinding()
        {
            RegisterLocalizationHandlers();
        }
        #endregion Constructors

        #region Event Handlers

        private void HandleLocalizationChanges(object sender, ObjectEventArgs<System.Globalization.CultureInfo> e)
        {
            UpdateAllDependentElements();
        }

        #endregion Event Handlers

        #region Private Methods
        private void RegisterLocalizationHandlers()
        {
            // The handler is made weak so the static event does not keep this binding alive, and
            // the lambda gives the weak wrapper a way to unsubscribe itself.
            LocalizationHelper.LocalizationChanged += EventHandlerUtils.MakeWeak<ObjectEventArgs<System.Globalization.CultureInfo>>(HandleLocalizationChanges, eh => { LocalizationHelper.LocalizationChanged -= eh; });
        }
        #endregion Private Methods
    }

    public class UnitTranslatorBindingLink : WeakElementLink
    {
        #region Constructors
        public UnitTranslatorBindingLink(object element, object property)
            : base(element, property)
        {

        }
        #endregion Constructors

        #region Public Methods
        public override object ProvideValue()
        {
            if (!DesignModeTool.IsApplicationRunning)
            {
                // This placeholder text is returned when the application is not running, such as
                // in a designer.
                return "Dummy";
            }

            var target = Element as DependencyObject;
            if (target == null)
            {
                return null;
            }

            // get dataContext on the target    
            var frameworkElement = target as FrameworkElement;
            var dataContext = frameworkElement != null ? frameworkElement.DataContext : null;

            // Only a boxed int DataContext counts as a unit code; any other value, or a missing
            // FrameworkElement, yields null.
            if (!(dataContext is int))
                return null;

            var unitCode = (int)dataContext;
            // With no current culture, 0 is used as the language part of the key.
            var lang = LocalizationHelper.CurrentCulture != null ? LocalizationHelper.CurrentCulture.LCID : 0;

            // For example, unit code 12 under LCID 1031 gives the key "12_1031".
            var unitKey = string.Format("{0}_{1}", unitCode, lang);

            // If any link from the view model down to the units is null, or the key is absent, the
            // binding shows null.
            if (EditViewModel.Instance == null ||
                EditViewModel.Instance.Document == null ||
                EditViewModel.Instance.Document.DocumentContainer == null ||
                EditViewModel.Instance.Document.DocumentContainer.Units == null)
            {
                return null;
            }

            var units = EditViewModel.Instance.Document.DocumentContainer.Units;

            if (!units.ContainsKey(unitKey))
                return null;

            return IbuFormulaConverter.FormatUnitString(units[unitKey].DisplayText);
        }
        #endregion Public Methods
    }
}
