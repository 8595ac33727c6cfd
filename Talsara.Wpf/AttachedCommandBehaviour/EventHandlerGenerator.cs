using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace Talsara.Wpf.AttachedCommandBehaviour
{
    /// <summary>
    /// Builds handlers of any event handler type that ignore the event's arguments.
    /// </summary>
    public static class EventHandlerGenerator
    {
        /// <summary>
        /// Creates a delegate of exactly <paramref name="handlerType"/> that calls the parameterless
        /// <paramref name="methodToInvoke"/> on <paramref name="methodInvoker"/>.
        /// </summary>
        public static Delegate CreateDelegate(Type handlerType, MethodInfo methodToInvoke, object methodInvoker)
        {
            var parameters = handlerType.GetMethod("Invoke").GetParameters()
                                        .Select(p => Expression.Parameter(p.ParameterType, p.Name))
                                        .ToArray();
            var body = Expression.Call(Expression.Constant(methodInvoker), methodToInvoke);
            return Expression.Lambda(handlerType, body, parameters).Compile();
        }
    }
}
