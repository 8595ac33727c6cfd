/*
 * Registers four Ninject bindings, so that each of these interfaces resolves to the concrete class
 * named beside it whenever the kernel that loads this module is asked for it.
 */
namespace Talsara
{
    using Talsara.Abstraction;
    using Talsara.Compatibility;
    using Talsara.Cryptography;
    using Talsara.Serialization.Serializers;

    using Ninject.Modules;

    /// <summary>
    /// The talsara module.
    /// </summary>
    public class Module : NinjectModule
    {
        /// <summary>
        /// Loads the module into the kernel.
        /// </summary>
        public override void Load()
        {
            // No scope is set, so Ninject's default transient scope gives each request a new
            // instance.
            this.Bind<IBinarySerializer>().To<BinarySerializer>();
            this.Bind<IContractSerializer>().To<AutoResolvingContractSerializer>();
            this.Bind<IFileInfo>().To<FileInfoWrapper>();
            this.Bind<ICreateHashImplementation>().To<CreateHashImplementation>();
        }
    }
}
