// Stands in for Prism's MVVM helpers (Prism.Mvvm: BindableBase, ViewModelLocator), written from the
// app's calls and XAML.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Prism.Common;
using Prism.Navigation;
using Prism.Unity;
using Xamarin.Forms;

namespace Prism.Mvvm
{
    public abstract class BindableBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Stores the value and raises PropertyChanged; false (and nothing raised) when it is unchanged.</summary>
        protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
                return false;

            storage = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        /// <summary>As above; <paramref name="onChanged"/> runs after the value is stored, before PropertyChanged.</summary>
        protected virtual bool SetProperty<T>(ref T storage, T value, Action onChanged, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
                return false;

            storage = value;
            onChanged?.Invoke();
            RaisePropertyChanged(propertyName);
            return true;
        }

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        protected virtual void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            PropertyChanged?.Invoke(this, args);
        }
    }

    /// <summary>
    /// Sets a view's BindingContext to its view model as soon as AutowireViewModel is set to true: the
    /// view model registered for the view's type, else by name (Views.XPage -> ViewModels.XPageViewModel,
    /// then ViewModels.XViewModel, in the view's assembly), built by the application's container.
    /// </summary>
    public static class ViewModelLocator
    {
        public static readonly BindableProperty AutowireViewModelProperty =
            BindableProperty.CreateAttached("AutowireViewModel", typeof(bool), typeof(ViewModelLocator), false,
                propertyChanged: OnAutowireViewModelChanged);

        // Marks a view whose view model has been set, so a second request makes no second view model.
        private static readonly BindableProperty WiredViewModelProperty =
            BindableProperty.CreateAttached("WiredViewModel", typeof(object), typeof(ViewModelLocator), null);

        public static bool GetAutowireViewModel(BindableObject bindable)
        {
            return (bool)bindable.GetValue(AutowireViewModelProperty);
        }

        public static void SetAutowireViewModel(BindableObject bindable, bool value)
        {
            bindable.SetValue(AutowireViewModelProperty, value);
        }

        private static void OnAutowireViewModelChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if ((bool)newValue)
                Autowire(bindable);
        }

        internal static void Autowire(BindableObject view)
        {
            if (view.GetValue(WiredViewModelProperty) != null)
                return;

            var viewModelType = ViewModelLocationProvider.GetViewModelType(view.GetType());
            if (viewModelType == null)
                return;

            object viewModel;
            var container = UnityContainerExtension.Current;
            if (container == null)
            {
                viewModel = Activator.CreateInstance(viewModelType);
            }
            else if (view is Page page)
            {
                // The view model's navigation service navigates from this page.
                var navigationService = container.Resolve(typeof(INavigationService));
                if (navigationService is IPageAware pageAware)
                    pageAware.Page = page;
                viewModel = container.Resolve(viewModelType, (typeof(INavigationService), navigationService));
            }
            else
            {
                viewModel = container.Resolve(viewModelType);
            }

            view.SetValue(WiredViewModelProperty, viewModel);
            view.BindingContext = viewModel;
        }
    }

    /// <summary>The view -> view model pairs registered for navigation, and the naming convention.</summary>
    internal static class ViewModelLocationProvider
    {
        private static readonly Dictionary<Type, Type> Registered = new Dictionary<Type, Type>();

        internal static void Register(Type viewType, Type viewModelType)
        {
            lock (Registered)
                Registered[viewType] = viewModelType;
        }

        internal static Type GetViewModelType(Type viewType)
        {
            lock (Registered)
            {
                if (Registered.TryGetValue(viewType, out var registered))
                    return registered;
            }

            var viewName = viewType.FullName.Replace(".Views.", ".ViewModels.");
            var candidates = new List<string> { viewName + "ViewModel" };
            if (viewName.EndsWith("Page", StringComparison.Ordinal))
                candidates.Add(viewName.Substring(0, viewName.Length - "Page".Length) + "ViewModel");
            else if (viewName.EndsWith("View", StringComparison.Ordinal))
                candidates.Add(viewName + "Model");

            foreach (var candidate in candidates)
            {
                var type = viewType.Assembly.GetType(candidate);
                if (type != null)
                    return type;
            }
            return null;
        }
    }
}
