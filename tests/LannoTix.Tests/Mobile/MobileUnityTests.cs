/*
 * Checks the MobileUnity container through its static methods. A factory registration runs only on
 * the first Resolve, and that one instance is then shared. An unregistered interface resolves to
 * null, while an unregistered class is built with its parameterless constructor. A later
 * registration for a type replaces an earlier instance.
 */
using Mobile.Core.Helpers;
using Xunit;

namespace LannoTix.Tests.Mobile
{
    public class MobileUnityTests
    {
        private interface IClock { }
        private interface IUnregistered { }
        private interface IGreeter { string Name { get; } }
        private class Clock : IClock { }
        private class Greeter : IGreeter
        {
            /// <summary>
            /// The parameterless constructor names the greeter "défaut". This lets a test tell a
            /// container-built Greeter from a registered one.
            /// </summary>
            public Greeter() : this("défaut") { }
            public Greeter(string name) { Name = name; }
            public string Name { get; }
        }

        [Fact]
        public void FactoryRegistrationIsALazySingleton()
        {
            var calls = 0;
            MobileUnity.RegisterType<IClock>(() => { calls++; return new Clock(); });
            // Registering does not call the factory yet.
            Assert.Equal(0, calls);

            Assert.Same(MobileUnity.Resolve<IClock>(), MobileUnity.Resolve<IClock>());
            Assert.Equal(1, calls);
        }

        [Fact]
        public void UnregisteredInterfaceIsNullAndUnregisteredClassIsBuilt()
        {
            Assert.Null(MobileUnity.Resolve<IUnregistered>());
            // Greeter has two constructors, and the container picks the parameterless one.
            Assert.Equal("défaut", MobileUnity.Resolve<Greeter>().Name);
        }

        [Fact]
        public void InstanceIsKeyedByTheRegisteredTypeAndReplacedByANewRegistration()
        {
            MobileUnity.RegisterInstance<IGreeter>(new Greeter("a"));
            Assert.Equal("a", MobileUnity.Resolve<IGreeter>().Name);

            // Re-registering IGreeter as a type replaces the instance, so the next Resolve builds
            // a new Greeter.
            MobileUnity.RegisterType<IGreeter, Greeter>();
            Assert.Equal("défaut", MobileUnity.Resolve<IGreeter>().Name);
        }
    }
}
