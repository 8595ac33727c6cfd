using System.Threading.Tasks;

namespace Talsara.Services {
    /// <summary>
    /// Delegate ExceptionMonitorAction
    /// </summary>
    public delegate Task ExceptionMonitorAction();

    /// <summary>
    /// Delegate ExceptionMonitorAction
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <returns>The instance <see cref="T"/></returns>
    public delegate T ExceptionMonitorAction<out T>();

    /// <summary>
    /// Delegate ExceptionMonitorAsyncAction
    /// </summary>
    /// <typeparam name="T">The way to call the method, from generic to non generic, we can write <see cref="Task"/> for return type</typeparam>
    /// <returns>The instance <see cref="T"/></returns>
    public delegate Task<object> ExceptionMonitorAsyncAction<out T>();
}
