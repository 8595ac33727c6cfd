/*
 * Builds C#-style text from reflection data: type names, and parameter lists for methods.
 * GetTypeDescription recurses through array element types and generic arguments, and the two
 * signature methods apply it to each parameter, joining the results with commas.
 */
using System;
using System.Linq;
using System.Reflection;

namespace Talsara.Reflection
{
    public static class T4Helper
    {
        public static string GetTypeDescription(Type type)
        {
            if (type == typeof(void))
            {
                return "void";
            }

            // Arrays recurse on their element type, so int[] becomes "Int32[]".
            if (type.IsArray)
            {
                var elementType = type.GetElementType();
                return String.Format("{0}[]", GetTypeDescription(elementType));
            }

            // Generic type names carry a backtick and arity, as in List`1, so everything from the
            // backtick on is cut to leave "List".
            string safeName = type.Name;
            int backTickPosition = safeName.IndexOf('`');
            if (backTickPosition > -1)
            {
                safeName = safeName.Substring(0, backTickPosition);
            }

            // Arguments are described recursively, so Dictionary<string, int[]> gives
            // "Dictionary<String, Int32[]>"; the namespace is dropped for every generic type,
            // because this returns before the namespace check.
            if (type.IsGenericType)
            {
                Type[] generics = type.GetGenericArguments();
                string args = String.Join(", ", generics.Select(GetTypeDescription));
                return String.Format("{0}<{1}>", safeName, args);
            }

            if (type.Namespace == "System")
            {
                return type.Name;
            }

            return type.FullName;
        }

        public static string GetSignature(MethodInfo method)
        {
            ParameterInfo[] parameters = method.GetParameters();
            // Each parameter becomes "Type name", so (string s, int n) gives "String s, Int32 n";
            // a method without parameters gives an empty string.
            return String.Join(", ", parameters.Select(p => String.Format("{0} {1}", GetTypeDescription(p.ParameterType), p.Name)));
        }

        public static string GetSignatureNames(MethodInfo method)
        {
            ParameterInfo[] parameters = method.GetParameters();
            // Names are listed in the same order as GetSignature.
            return String.Join(", ", parameters.Select(p => p.Name));
        }
    }
}
