/*
 * A remotable object that forwards startup parameters to whatever IStartupParameterHandler the
 * Ninject kernel resolves on each call.
 */
using System;
using Talsara.Wpf.Extensions;
using Ninject;

namespace Talsara.Wpf.Extensions
{
    public class StartupParameterHandler : MarshalByRefObject
    {
        public void Handle(string[] parameters)
        {
            IStartupParameterHandler handler = Injection.Kernel.Get<IStartupParameterHandler>();
            handler.Handle(parameters);
        }
    }
}
