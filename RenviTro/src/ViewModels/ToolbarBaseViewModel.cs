/*
 * Base for tab view models that reacts to a tab becoming active by raising IsActiveChanged and
 * then, on the main thread, calling OnTabActivated once, after which IsPreLoaded blocks both the
 * event and the reload.
 */
using Prism;
using System;
using RenviTro.Services;
using Xamarin.Essentials;

namespace RenviTro.ViewModels
{
    public abstract class ToolbarBaseViewModel : BaseViewModel, IActiveAware
    {
        private bool _isActive;

        public event EventHandler IsActiveChanged;

        public bool IsPreLoaded { get; set; }

        public bool IsActive
        {
            get { return _isActive; }
            set { SetProperty(ref _isActive, value, RaiseIsActiveChanged); }
        }

        protected virtual void RaiseIsActiveChanged()
        {
            // Deactivation, and any activation once preloaded, does nothing.
            if (_isActive && !IsPreLoaded)
            {
                IsActiveChanged?.Invoke(this, EventArgs.Empty);

                MainThread.BeginInvokeOnMainThread(() =>
                {
                    // Checked again because several activations can queue before the first queued
                    // action sets the flag.
                    if (!IsPreLoaded)
                    {
                        OnTabActivated(null);

                        IsPreLoaded = true;
                    }
                });
            }
        }

        protected ToolbarBaseViewModel(IDialogService dialogService, IConnectivityService connectivityService = null) : base(dialogService, connectivityService)
        {
        }
    }
}
