// Stands in for Prism.Unity.Forms (not served here): PrismApplication on a Unity 5 container.
using System;
using System.Linq;
using Prism.Ioc;
using Unity;
using Unity.Lifetime;
using Unity.Resolution;

namespace Prism.Unity
{
    /// <summary>The app's base class: PrismApplicationBase with the Unity container.</summary>
    public abstract class PrismApplication : PrismApplicationBase
    {
        protected PrismApplication(IPlatformInitializer platformInitializer = null) : base(platformInitializer) { }

        protected override IContainerExtension CreateContainerExtension() => new UnityContainerExtension();
    }

    /// <summary>Prism's container interfaces over a UnityContainer (unregistered concrete types are built on request).</summary>
    public class UnityContainerExtension : IContainerExtension
    {
        public UnityContainerExtension() : this(new UnityContainer()) { }
        public UnityContainerExtension(IUnityContainer container) => Instance = container;

        public IUnityContainer Instance { get; }

        public object Resolve(Type type) => Instance.Resolve(type);

        public object Resolve(Type type, params (Type Type, object Instance)[] parameters)
            => Instance.Resolve(type, parameters.Select(p => (ResolverOverride)new DependencyOverride(p.Type, p.Instance)).ToArray());

        public IContainerRegistry RegisterInstance(Type type, object instance) { Instance.RegisterInstance(type, instance); return this; }
        public IContainerRegistry RegisterSingleton(Type from, Type to) { Instance.RegisterSingleton(from, to); return this; }
        public IContainerRegistry Register(Type from, Type to) { Instance.RegisterType(from, to); return this; }
        public bool IsRegistered(Type type) => Instance.IsRegistered(type);
    }
}
