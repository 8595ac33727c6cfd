/*
 * Holds a single Ninject kernel for the whole process. The kernel is built from a Module on the
 * first read of Kernel, and every later read returns that same kernel.
 */
using Ninject;

namespace Talsara
{
    public class Injection
    {
        private static readonly object _lockObject = new object();
        private static Injection _instance;
        private IKernel kernel;

        private static Injection Instance
        {

            get
            {
                if (_instance == null)
                {
                    lock (_lockObject)
                    {
                        // The second null check, made inside the lock, stops two threads that both
                        // passed the outer check from building two kernels.
                        if (_instance == null)
                        {
                            var module = new Module();
                            var obj = new StandardKernel(module);
                            _instance = new Injection()
                            {
                                kernel = obj
                            };
                        }

                    }
                }
                return _instance;
            }
        }
        public static IKernel Kernel
        {
            get { return Instance.kernel; }
        }
    }
}
