namespace Talsara.Reflection
{
    using System.Linq.Expressions;

    /// <summary>
    /// The expression tools.
    /// </summary>
    public static class ExpressionTools
    {
        /// <summary>
        /// Parses the path.
        /// </summary>
        /// <param name="expression">
        /// The expression.
        /// </param>
        /// <param name="path">
        /// The path.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        public static bool TryParsePath(Expression expression, out string path)
        {
            path = null;

            // Recursively walk the expression to work out the path.
            Expression expr = expression.RemoveConvert();
            // At most one of these casts succeeds; when both fail, the node is treated as the root
            // of the path.
            MemberExpression memberExpression = expr as MemberExpression;
            MethodCallExpression methodCallExpression = expr as MethodCallExpression;
            if (memberExpression != null)
            {
                // Work out the property name for this part in the path and append it.
                string propertyName = memberExpression.Member.Name;
                string parentName;
                if (!TryParsePath(memberExpression.Expression, out parentName))
                {
                    return false;
                }

                // A null parent name means the parent was a root, such as a parameter or constant,
                // so the path starts with this member: x => x.A.B gives "A.B".
                path = parentName == null ? propertyName : parentName + "." + propertyName;
            }
            else if (methodCallExpression != null)
            {
                string parentName;
                // Only a two-argument Select is accepted, and its source must itself resolve to a
                // path, so a Select on a parameter alone is rejected. For x => x.Items.Select(i =>
                // i.Name) the result is "Items.Name".
                if (methodCallExpression.Method.Name == "Select" && methodCallExpression.Arguments.Count == 2 && TryParsePath(methodCallExpression.Arguments[0], out parentName) && parentName != null)
                {
                    LambdaExpression lambda = methodCallExpression.Arguments[1] as LambdaExpression;
                    string propertyName;
                    if (lambda != null && TryParsePath(lambda.Body, out propertyName) && propertyName != null)
                    {
                        path = parentName + "." + propertyName;
                        return true;
                    }
                }

                // Any other method call, or a Select whose selector has no member path, makes the
                // whole parse fail.
                return false;
            }

            // Otherwise expression is treated as the end of the expression tree
            // and is ignored as it will be a param or constant.
            return true;
        }
    }
}
