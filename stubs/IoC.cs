// Stand-in for the tuning utility's common library: the IoC container, handed on to Unity, and
// the registry abstraction, which nothing here calls.
using System;
using Unity;

namespace IronCity.Common
{
    public static class IoC
    {
        private static readonly IUnityContainer container = new UnityContainer();

        /// <summary>
        /// Throws when T is an interface that nothing has registered.
        /// </summary>
        public static T Resolve<T>()
        {
            return container.Resolve<T>();
        }

        public static void RegisterInstance(Type type, object instance)
        {
            container.RegisterInstance(type, instance);
        }

        public static void RegisterSingleton(Type from, Type to)
        {
            container.RegisterSingleton(from, to);
        }
    }

    public interface IRegistryAbstraction
    {
    }

    public class RegistryAbstraction : IRegistryAbstraction
    {
    }
}
