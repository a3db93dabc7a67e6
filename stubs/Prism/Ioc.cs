// Stands in for Prism's container abstraction (Prism.Ioc) and its Unity implementation (Prism.Unity),
// written from the app's calls. The work is handed to the Unity package.
using System;
using System.Linq;
using Prism.Mvvm;
using Prism.Navigation;
using Unity;
using Unity.Lifetime;
using Unity.Resolution;
using Xamarin.Forms;

namespace Prism.Ioc
{
    public interface IContainerProvider
    {
        object Resolve(Type type);

        object Resolve(Type type, string name);

        T Resolve<T>();

        T Resolve<T>(string name);
    }

    public interface IContainerRegistry
    {
        IContainerRegistry RegisterInstance(Type type, object instance);

        IContainerRegistry RegisterInstance<T>(T instance);

        IContainerRegistry RegisterSingleton(Type from, Type to);

        IContainerRegistry RegisterSingleton<TFrom, TTo>() where TTo : TFrom;

        IContainerRegistry RegisterSingleton<T>();

        IContainerRegistry Register(Type from, Type to);

        IContainerRegistry Register(Type from, Type to, string name);

        IContainerRegistry Register<TFrom, TTo>() where TTo : TFrom;

        IContainerRegistry Register<TFrom, TTo>(string name) where TTo : TFrom;

        IContainerRegistry Register<T>();

        bool IsRegistered(Type type);

        bool IsRegistered<T>();

        /// <summary>Registers a page for navigation under <paramref name="name"/> (default: the class name).</summary>
        IContainerRegistry RegisterForNavigation<TView>(string name = null) where TView : Page;

        /// <summary>As above, and pairs the page with its view model for ViewModelLocator.</summary>
        IContainerRegistry RegisterForNavigation<TView, TViewModel>(string name = null) where TView : Page where TViewModel : class;

        IContainerRegistry RegisterForNavigation(Type viewType, string name);
    }
}

namespace Prism.Unity
{
    using Prism.Ioc;

    /// <summary>Prism's container calls on a Unity container.</summary>
    internal sealed class UnityContainerExtension : IContainerRegistry, IContainerProvider
    {
        /// <summary>The container of the running PrismApplication (ViewModelLocator resolves from it).</summary>
        internal static UnityContainerExtension Current { get; set; }

        internal UnityContainerExtension()
        {
            Instance = new UnityContainer();
        }

        internal IUnityContainer Instance { get; }

        public IContainerRegistry RegisterInstance(Type type, object instance)
        {
            Instance.RegisterInstance(type, instance);
            return this;
        }

        public IContainerRegistry RegisterInstance<T>(T instance) => RegisterInstance(typeof(T), instance);

        public IContainerRegistry RegisterSingleton(Type from, Type to)
        {
            Instance.RegisterSingleton(from, to);
            return this;
        }

        public IContainerRegistry RegisterSingleton<TFrom, TTo>() where TTo : TFrom => RegisterSingleton(typeof(TFrom), typeof(TTo));

        public IContainerRegistry RegisterSingleton<T>() => RegisterSingleton(typeof(T), typeof(T));

        public IContainerRegistry Register(Type from, Type to)
        {
            Instance.RegisterType(from, to);
            return this;
        }

        public IContainerRegistry Register(Type from, Type to, string name)
        {
            Instance.RegisterType(from, to, name);
            return this;
        }

        public IContainerRegistry Register<TFrom, TTo>() where TTo : TFrom => Register(typeof(TFrom), typeof(TTo));

        public IContainerRegistry Register<TFrom, TTo>(string name) where TTo : TFrom => Register(typeof(TFrom), typeof(TTo), name);

        public IContainerRegistry Register<T>() => Register(typeof(T), typeof(T));

        public bool IsRegistered(Type type) => Instance.IsRegistered(type);

        public bool IsRegistered<T>() => IsRegistered(typeof(T));

        public IContainerRegistry RegisterForNavigation<TView>(string name = null) where TView : Page
            => RegisterForNavigation(typeof(TView), name);

        public IContainerRegistry RegisterForNavigation<TView, TViewModel>(string name = null) where TView : Page where TViewModel : class
        {
            ViewModelLocationProvider.Register(typeof(TView), typeof(TViewModel));
            return RegisterForNavigation(typeof(TView), name);
        }

        public IContainerRegistry RegisterForNavigation(Type viewType, string name)
        {
            if (string.IsNullOrWhiteSpace(name))
                name = viewType.Name;
            // Prism's RegisterForNavigation also registers the page type in the container under
            // this name. This stub only records it in PageNavigationRegistry, so the container
            // cannot resolve the page by its navigation name.
            PageNavigationRegistry.Register(name, viewType);
            return this;
        }

        public object Resolve(Type type) => Instance.Resolve(type);

        public object Resolve(Type type, string name) => Instance.Resolve(type, name);

        public T Resolve<T>() => (T)Resolve(typeof(T));

        public T Resolve<T>(string name) => (T)Resolve(type: typeof(T), name: name);

        /// <summary>Resolves with the given instances standing for every dependency of their type.</summary>
        internal object Resolve(Type type, params (Type Type, object Instance)[] overrides)
        {
            var resolverOverrides = overrides.Select(o => (ResolverOverride)new DependencyOverride(o.Type, o.Instance)).ToArray();
            return Instance.Resolve(type, resolverOverrides);
        }
    }
}
