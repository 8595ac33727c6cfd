/*
 * Resolves services from the shared Injection.Kernel and checks which concrete types are bound to
 * them.
 */
using System.IO;
using Ninject;
using Ninject.Parameters;
using Talsara;
using Talsara.Abstraction;
using Talsara.Compatibility;
using Talsara.Cryptography;
using Talsara.Serialization.Serializers;
using Xunit;

namespace Lie.Tests.TalsaraTests
{
    public class InjectionTests
    {
        [Fact]
        public void KernelResolvesTheModuleBindings()
        {
            Assert.IsType<BinarySerializer>(Injection.Kernel.Get<IBinarySerializer>());
            Assert.IsType<AutoResolvingContractSerializer>(Injection.Kernel.Get<IContractSerializer>());
            // A SHA-512 digest is 64 bytes whatever the input length.
            Assert.Equal(64, Injection.Kernel.Get<ICreateHashImplementation>().ComputeHashSha512(new byte[] { 1, 2 }).Length);

            var path = Path.GetTempFileName();
            // The ConstructorArgument name has to match the wrapper's constructor parameter,
            // fileName, for Ninject to pass the path through.
            var file = Injection.Kernel.Get<IFileInfo>(new ConstructorArgument("fileName", path));
            Assert.IsType<FileInfoWrapper>(file);
            Assert.Equal(path, file.FullName);
            file.Delete();
            Assert.False(file.Exists);
        }
    }
}
