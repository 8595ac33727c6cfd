using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace VeldaZo.Tools
{
    /// <summary>
    /// Tells whether a local object differs from the server's version of it. Only the object's own
    /// stored scalar values (data members of simple type) are compared, not the objects and lists
    /// it holds; two lists differ when their counts or any pair of elements at the same position
    /// differ.
    /// </summary>
    public static class ConflictVerificator
    {
        public static bool HasConflictsNonRecursive<T>(T local, T server)
        {
            // Without a server version there is nothing to conflict with.
            if (server == null)
            {
                return false;
            }
            if (local == null)
            {
                return true;
            }

            var localList = local as IList;
            var serverList = server as IList;
            if (localList != null && serverList != null)
            {
                if (localList.Count != serverList.Count)
                {
                    return true;
                }
                return localList.Cast<object>().Where((item, i) => HasScalarConflicts(item, serverList[i])).Any();
            }

            return HasScalarConflicts(local, server);
        }

        private static bool HasScalarConflicts(object local, object server)
        {
            if (ReferenceEquals(local, server))
            {
                return false;
            }
            if (local == null || server == null || local.GetType() != server.GetType())
            {
                return true;
            }

            return local.GetType()
                        .GetProperties(BindingFlags.Public | BindingFlags.Instance)
                        .Where(p => p.GetIndexParameters().Length == 0 && p.IsDefined(typeof(DataMemberAttribute), true) && IsScalar(p.PropertyType))
                        .Any(p => !Equals(p.GetValue(local, null), p.GetValue(server, null)));
        }

        private static bool IsScalar(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
                   || type == typeof(DateTime) || type == typeof(Guid);
        }
    }
}
