namespace Talsara.Reflection
{
    using System.Linq.Expressions;

    /// <summary>
    /// The expression extensions.
    /// </summary>
    public static class ExpressionExtensions
    {
        /// <summary>
        /// The remove convert.
        /// </summary>
        /// <param name="expression">
        /// The expression.
        /// </param>
        /// <returns>
        /// The <see cref="Expression"/>.
        /// </returns>
        public static Expression RemoveConvert(this Expression expression)
        {
            // Casts such as boxing a value-type member to object wrap the member access in Convert
            // nodes; these are removed so that callers see the member access itself. Nested casts
            // are removed in a loop.
            while (expression.NodeType == ExpressionType.Convert || expression.NodeType == ExpressionType.ConvertChecked)
            {
                expression = ((UnaryExpression)expression).Operand;
            }

            return expression;
        }
    }
}
