using System.Windows;

namespace Talsara.Starter.Wpf.AttachedProperties
{
    /// <summary>
    /// Attached Properties <see cref="DependencyObject"/> zur Steuerung der Anzeige von InputValidation-Fehlern.
    /// </summary>
    public class ValidationHelper
    {
        #region Attached Property Defintions

        /// <summary>
        /// Diese AP steuert die Sichtbarkeit des InputValidation-Adorners
        /// </summary>
        public static readonly DependencyProperty IsAdornerVisibleProperty = DependencyProperty.RegisterAttached(
            "IsAdornerVisible",
            typeof(bool?),
            typeof(ValidationHelper),
            new PropertyMetadata(null));

        #endregion

        #region Getters & Setters

        /// <summary>
        /// Getter für die Sichtbarkeit des InputValidation-Adorners
        /// </summary>
        /// <param name="element">Das Element, an das der Adorner gehängt wurde.</param>
        public static bool? GetIsAdornerVisible(DependencyObject element)
        {
            // A null element reports false, not null, so callers cannot tell it apart from an
            // explicit false.
            if (element == null)
            {
                return false;
            }

            // Null, the default, means the visibility was never set on this element.
            return (bool?)element.GetValue(IsAdornerVisibleProperty);
        }

        /// <summary>
        /// Setter für die Sichtbarkeit des InputValidation-Adorners
        /// </summary>
        /// <param name="element">Das Element, an das der Adorner gehängt wurde.</param>
        /// <param name="value">true, wenn der Adorner sichtbar sein soll.</param>
        public static void SetIsAdornerVisible(DependencyObject element, bool? value)
        {
            if (element == null)
            {
                // Setting on a null element is ignored instead of throwing.
                return;
            }

            element.SetValue(IsAdornerVisibleProperty, value);
        }

        #endregion
    }
}
