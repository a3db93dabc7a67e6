// Stands in for Rg.Plugins.Popup: the popup stack (PopupNavigation.Instance), written from the app's
// calls. The app itself opens and closes popups only through Prism's navigation, which uses this stack;
// the device reads PopupStack to show open popups.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Events;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Contracts
{
    public interface IPopupNavigation
    {
        /// <summary>Raised after a popup left the stack, whoever removed it.</summary>
        event EventHandler<PopupNavigationEventArgs> Popped;

        /// <summary>Open popups, bottom first; the last one is shown on top.</summary>
        IReadOnlyList<PopupPage> PopupStack { get; }

        Task PushAsync(PopupPage page, bool animate = true);

        Task PopAsync(bool animate = true);

        Task PopAllAsync(bool animate = true);

        Task RemovePageAsync(PopupPage page, bool animate = true);
    }
}

namespace Rg.Plugins.Popup.Events
{
    public class PopupNavigationEventArgs : EventArgs
    {
        public PopupNavigationEventArgs(PopupPage page, bool isAnimated)
        {
            Page = page;
            IsAnimated = isAnimated;
        }

        public PopupPage Page { get; }

        public bool IsAnimated { get; }
    }
}

namespace Rg.Plugins.Popup.Services
{
    public static class PopupNavigation
    {
        public static IPopupNavigation Instance { get; } = new PopupNavigationImpl();
    }

    internal class PopupNavigationImpl : IPopupNavigation
    {
        private readonly List<PopupPage> _popupStack = new List<PopupPage>();

        public event EventHandler<PopupNavigationEventArgs> Popped;

        public IReadOnlyList<PopupPage> PopupStack => _popupStack.AsReadOnly();

        public Task PushAsync(PopupPage page, bool animate = true)
        {
            if (page == null)
                throw new ArgumentNullException(nameof(page));
            if (_popupStack.Contains(page))
                throw new InvalidOperationException("The page has been pushed already. Pop or remove the page before to push it again");

            // Parented to the application so that application resources reach the popup's content.
            page.Parent = Application.Current;
            _popupStack.Add(page);
            page.SendAppearing();
            return Task.CompletedTask;
        }

        public Task PopAsync(bool animate = true)
        {
            if (_popupStack.Count == 0)
                throw new IndexOutOfRangeException("No Page in PopupStack");
            return RemovePageAsync(_popupStack[_popupStack.Count - 1], animate);
        }

        public async Task PopAllAsync(bool animate = true)
        {
            if (_popupStack.Count == 0)
                throw new IndexOutOfRangeException("No Page in PopupStack");
            while (_popupStack.Count > 0)
            {
                await RemovePageAsync(_popupStack[_popupStack.Count - 1], animate);
            }
        }

        public Task RemovePageAsync(PopupPage page, bool animate = true)
        {
            if (page == null)
                throw new ArgumentNullException(nameof(page));
            if (!_popupStack.Remove(page))
                throw new InvalidOperationException("The page has not been pushed yet or has been removed already");

            page.SendDisappearing();
            page.Parent = null;
            Popped?.Invoke(this, new PopupNavigationEventArgs(page, animate));
            return Task.CompletedTask;
        }
    }
}

namespace Rg.Plugins.Popup.Extensions
{
    // Imported by app files that use nothing from it; this type only makes the namespace exist.
    internal static class NamespaceMarker
    {
    }
}
