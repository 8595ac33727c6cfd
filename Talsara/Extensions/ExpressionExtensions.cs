using System;
using System.Linq;
using System.Linq.Expressions;
using System.Text;

namespace Talsara.Extensions
{
    public static class ExpressionExtensions
    {
        private const string PROPERTY_NOT_FOUND_ERROR_MESSAGE = "Die Eigenschaft '{0}' ist auf Objekt '{1}' nicht vorhanden!";

        /// <summary>
        /// Generic Method for loading properties and interating through the internal object structure
        /// </summary>
        public static MemberExpression GetMemberExpression(this Expression expression)
        {
            // Handles a bare member access and lambdas like x => x.Prop, including a lambda whose
            // body is wrapped in a Convert, as happens with x => (object)x.IntProp.
            var memberExp = expression as MemberExpression;

            if (memberExp != null) return memberExp;
            if (expression is LambdaExpression)
            {
                var lambda = expression as LambdaExpression;
                memberExp = lambda.Body as MemberExpression;
                if (memberExp != null) return memberExp;

                var unaryExp = lambda.Body as UnaryExpression;
                // This cast throws if the unary operand is not a member access, for example a
                // negated method call.
                if (unaryExp != null) return (MemberExpression)unaryExp.Operand;
            }

            return null;
        }

        /// <summary>
        /// Generic Method for loading properties and interating through the internal object structure
        /// </summary>
        public static string GetPropertyPath(this Expression expr)
        {
            var sb = new StringBuilder();
            // Walks from the innermost member outward, prepending each name; x => x.A.B yields
            // "A.B". The walk stops at the parameter, which is not a MemberExpression.
            var value = expr.GetMemberExpression();
            do
            {
                if (sb.Length > 0)
                {
                    sb.Insert(0, ".");
                }

                sb.Insert(0, value.Member.Name);

                value = value.Expression.GetMemberExpression();
            } while (value != null);

            return sb.ToString();
        }
        /// <summary>
        /// Generic Method for loading properties and interating through the internal object structure
        /// </summary>
        /// <remarks>
        /// This internally calls itself recursively to iterate through the object structure via a property path notation.
        /// This structure must be seperated via periods (".").
        /// </remarks>
        public static object GetPropertyValue(object obj, string propertyPath)
        {
            if (obj == null)
                return null;
            // A null or blank path returns the object itself, which ends the recursion below.
            if (String.IsNullOrWhiteSpace(propertyPath))
                return obj;

            object value = null;
            // Without a dot the path names a single public instance property, looked up by exact
            // case.
            if (propertyPath.IndexOf(".", StringComparison.Ordinal) < 0)
            {
                var type = obj.GetType();
                var info = type.GetProperty(propertyPath);

                if (info == null)
                {
                    throw new ArgumentOutOfRangeException("propertyPath",
                        String.Format(PROPERTY_NOT_FOUND_ERROR_MESSAGE, propertyPath, obj));
                }

                value = info.GetValue(obj, null);
            }
            else
            {
                var parts = propertyPath.Split('.').ToList();
                object tempObj = obj;

                // A null value part-way through makes every remaining step return null instead of
                // throwing.
                while (parts.Count > 0)
                {
                    var propertyName = parts.First();
                    // Remove takes out the first equal entry, and that is the head, so repeated
                    // names such as "A.A" are still consumed in order.
                    parts.Remove(propertyName);
                    value = GetPropertyValue(tempObj, propertyName);
                    tempObj = value;
                }
            }

            return value;
        }

        /// <summary>
        /// Helper for getting rid of an unnecessary conversion.
        /// </summary>
        /// <remarks>
        /// http://stackoverflow.com/questions/7581825/expression-cast-int-get-property-without-cast
        /// </remarks>
        public static Expression RemoveConvert(this Expression expression)
        {
            // Nested conversions are all stripped, so ((object)(long)x) reduces to x.
            while ((expression.NodeType == ExpressionType.Convert) || (expression.NodeType == ExpressionType.ConvertChecked))
            {
                expression = ((UnaryExpression)expression).Operand;
            }

            return expression;
        }
    }
}
