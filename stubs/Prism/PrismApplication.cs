// Stands in for Prism's application base with the Unity container (Prism.Unity.PrismApplication),
// written from the app's calls.
using Prism.Events;
using Prism.Ioc;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;

namespace Prism.Unity
{
    public abstract class PrismApplication : Application
    {
        /// <summary>
        /// Builds the container and fills it (Prism's services, then the platform's and the
        /// application's RegisterTypes) before the derived constructor's body runs, then calls
        /// OnInitialized.
        /// </summary>
        protected PrismApplication(IPlatformInitializer initializer = null)
        {
            var container = new UnityContainerExtension();
            UnityContainerExtension.Current = container;
            Container = container;

            container.RegisterInstance<IContainerProvider>(container);
            container.RegisterInstance<IContainerRegistry>(container);
            container.RegisterSingleton<IEventAggregator, EventAggregator>();
            container.RegisterSingleton<IPageDialogService, PageDialogService>();
            container.Register<INavigationService, PageNavigationService>();

            initializer?.RegisterTypes(container);
            RegisterTypes(container);

            // The application's own service navigates from whatever page is shown.
            NavigationService = container.Resolve<INavigationService>();
            ModalPopped += PageNavigationService.OnModalPopped;

            OnInitialized();
        }

        public IContainerProvider Container { get; }

        protected INavigationService NavigationService { get; set; }

        protected virtual void RegisterTypes(IContainerRegistry containerRegistry)
        {
        }

        protected virtual void OnInitialized()
        {
        }
    }
}
