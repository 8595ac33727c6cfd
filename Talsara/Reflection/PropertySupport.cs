namespace Talsara.Reflection
{
    using System;
    using System.Linq.Expressions;
    using System.Reflection;

    /// <summary>
    /// The property support.
    /// </summary>
    public static class PropertySupport
    {
        /// <summary>
        /// Extracts the property name from a property expression.
        /// </summary>
        /// <typeparam name="T">
        /// </typeparam>
        /// <param name="propertyExpresssion">
        /// The property expresssion.
        /// </param>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// The <paramref name="propertyExpresssion"/> is null.
        /// </exception>
        /// <exception cref="ArgumentException">
        /// The <paramref name="propertyExpresssion"/> is not a <see cref="MemberExpression"/>, hence it may not be parsable.
        /// </exception>
        public static string ExtractPropertyName<T>(Expression<Func<T>> propertyExpresssion)
        {
            if (propertyExpresssion == null)
            {
                throw new ArgumentNullException("propertyExpresssion");
            }

            // Unlike TryParsePath, Convert nodes are not removed here, so a boxed value-type
            // property such as () => (object)this.Count is rejected.
            var memberExpression = propertyExpresssion.Body as MemberExpression;
            if (memberExpression == null)
            {
                throw new ArgumentException("The expression is not a member access expression.", "propertyExpresssion");
            }

            // Fields are also member accesses, so this check keeps field expressions from passing
            // as property names.
            var property = memberExpression.Member as PropertyInfo;
            if (property == null)
            {
                throw new ArgumentException("The member access expression does not access a property.", "propertyExpresssion");
            }

            // Only the member name is returned, not a path: () => this.A.B gives "B".
            return memberExpression.Member.Name;
        }
    }
}
