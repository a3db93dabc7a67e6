// Stand-in for Acr.UserDialogs (UserDialogs.Instance, IUserDialogs, IProgressDialog,
// ProgressDialogConfig, MaskType), written from the app's calls in AcrDialogService and
// DocumentDetailPage. Alerts, confirms and action sheets go through the visible page's DisplayAlert /
// DisplayActionSheet on the main thread, so the device shows them and takes the answer. Loading and
// progress dialogs (the HUD) and toasts are kept as state that the device prints: UserDialogsImpl.Hud
// (the showing dialogs) and UserDialogsImpl.Toasts / CurrentToast.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Acr.UserDialogs
{
    public enum MaskType
    {
        Black
    }

    public class ProgressDialogConfig
    {
        public string Title { get; set; }
        public bool IsDeterministic { get; set; }
        public MaskType MaskType { get; set; }
        public string CancelText { get; set; }
        public Action OnCancel { get; set; }
        public bool AutoShow { get; set; } = true;

        public ProgressDialogConfig SetTitle(string title) { Title = title; return this; }
        public ProgressDialogConfig SetIsDeterministic(bool isDeterministic) { IsDeterministic = isDeterministic; return this; }
        public ProgressDialogConfig SetMaskType(MaskType maskType) { MaskType = maskType; return this; }
        public ProgressDialogConfig SetAutoShow(bool autoShow) { AutoShow = autoShow; return this; }

        public ProgressDialogConfig SetCancel(string cancelText = null, Action onCancel = null)
        {
            CancelText = cancelText;
            OnCancel = onCancel;
            return this;
        }
    }

    public interface IProgressDialog : IDisposable
    {
        bool IsShowing { get; }
        void Hide();
    }

    public interface IUserDialogs
    {
        Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons);
        IDisposable Alert(string message, string title = null, string okText = null);
        Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null);
        Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null);
        IProgressDialog Progress(ProgressDialogConfig config);
        IDisposable Toast(string title, TimeSpan? dismissTimer = null);
        void ShowLoading(string title = null);
        void HideLoading();
        bool IsHudShowing { get; }
        void HideHud();
    }

    public static class UserDialogs
    {
        public static IUserDialogs Instance { get; set; } = new UserDialogsImpl();
    }

    /// <summary>A progress or loading dialog; shown while it is in its owner's HUD list.</summary>
    public class ProgressDialog : IProgressDialog
    {
        readonly UserDialogsImpl owner;

        internal ProgressDialog(UserDialogsImpl owner, ProgressDialogConfig config)
        {
            this.owner = owner;
            Config = config;
        }

        public ProgressDialogConfig Config { get; }

        public string Title
        {
            get => Config.Title;
            internal set => Config.Title = value;
        }

        public bool IsShowing => owner.IsInHud(this);

        public void Show() => owner.AddToHud(this);

        public void Hide() => owner.RemoveFromHud(this);

        /// <summary>The device taps the dialog's cancel button (only when it has one).</summary>
        public void Cancel()
        {
            if (Config.CancelText == null)
                return;
            Hide();
            Config.OnCancel?.Invoke();
        }

        public void Dispose() => Hide();
    }

    public class UserDialogsImpl : IUserDialogs
    {
        const string DefaultOkText = "Ok";
        const string DefaultCancelText = "Cancel";
        static readonly TimeSpan DefaultToastDuration = TimeSpan.FromSeconds(3);

        readonly List<ProgressDialog> hud = new List<ProgressDialog>();
        readonly List<string> toasts = new List<string>();
        ProgressDialog loading;
        int toastNumber;

        /// <summary>The showing loading and progress dialogs, oldest first.</summary>
        public IReadOnlyList<ProgressDialog> Hud
        {
            get { lock (hud) return hud.ToArray(); }
        }

        /// <summary>The title of the showing loading dialog, or null when none shows.</summary>
        public string LoadingTitle
        {
            get { lock (hud) return loading != null && hud.Contains(loading) ? loading.Title : null; }
        }

        /// <summary>Every toast shown, oldest first.</summary>
        public IReadOnlyList<string> Toasts
        {
            get { lock (toasts) return toasts.ToArray(); }
        }

        /// <summary>The toast on screen, or null once it is dismissed.</summary>
        public string CurrentToast { get; private set; }

        public bool IsHudShowing
        {
            get { lock (hud) return hud.Count > 0; }
        }

        internal bool IsInHud(ProgressDialog dialog)
        {
            lock (hud) return hud.Contains(dialog);
        }

        internal void AddToHud(ProgressDialog dialog)
        {
            lock (hud)
                if (!hud.Contains(dialog))
                    hud.Add(dialog);
        }

        internal void RemoveFromHud(ProgressDialog dialog)
        {
            lock (hud) hud.Remove(dialog);
        }

        public IProgressDialog Progress(ProgressDialogConfig config)
        {
            var dialog = new ProgressDialog(this, config);
            if (config.AutoShow)
                dialog.Show();
            return dialog;
        }

        public void ShowLoading(string title = null)
        {
            lock (hud)
            {
                if (loading == null)
                    loading = new ProgressDialog(this, new ProgressDialogConfig());
                loading.Title = title;
                AddToHud(loading);
            }
        }

        public void HideLoading()
        {
            lock (hud)
                if (loading != null)
                    loading.Hide();
        }

        public void HideHud()
        {
            lock (hud) hud.Clear();
        }

        public IDisposable Toast(string title, TimeSpan? dismissTimer = null)
        {
            int number;
            lock (toasts)
            {
                toasts.Add(title);
                CurrentToast = title;
                number = ++toastNumber;
            }
            void Dismiss()
            {
                lock (toasts)
                    if (toastNumber == number)
                        CurrentToast = null;
            }
            Task.Delay(dismissTimer ?? DefaultToastDuration).ContinueWith(t => Dismiss());
            return new Disposer(Dismiss);
        }

        public IDisposable Alert(string message, string title = null, string okText = null)
        {
            AlertAsync(message, title, okText);
            // A shown alert is closed by the user's answer only.
            return new Disposer(null);
        }

        public Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null) =>
            OnVisiblePage(page => page.DisplayAlert(title, message, okText ?? DefaultOkText), cancelToken);

        public Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null) =>
            OnVisiblePage(page => page.DisplayAlert(title, message, okText ?? DefaultOkText, cancelText ?? DefaultCancelText), cancelToken);

        public Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons) =>
            OnVisiblePage(page => page.DisplayActionSheet(title, cancel, destructive, buttons), cancelToken);

        Task OnVisiblePage(Func<Page, Task> show, CancellationToken? cancelToken) =>
            OnVisiblePage(async page => { await show(page); return true; }, cancelToken);

        /// <summary>Shows a dialog on the visible page from the main thread; with no page there is
        /// nothing to show it on, and it ends as if dismissed (default answer).</summary>
        static Task<T> OnVisiblePage<T>(Func<Page, Task<T>> show, CancellationToken? cancelToken)
        {
            var answer = Device.InvokeOnMainThreadAsync(() =>
            {
                var page = VisiblePage();
                return page == null ? Task.FromResult(default(T)) : show(page);
            });
            if (cancelToken == null || !cancelToken.Value.CanBeCanceled)
                return answer;
            var cancelled = new TaskCompletionSource<T>();
            cancelToken.Value.Register(() => cancelled.TrySetCanceled());
            return Task.WhenAny(answer, cancelled.Task).Unwrap();
        }

        /// <summary>The page on screen: the top modal page, else the main page, descending into
        /// navigation pages and tabs.</summary>
        static Page VisiblePage()
        {
            var page = Application.Current?.MainPage;
            if (page == null)
                return null;
            var modals = page.Navigation.ModalStack;
            if (modals.Count > 0)
                page = modals[modals.Count - 1];
            while (true)
            {
                Page inner = null;
                if (page is NavigationPage navigation)
                    inner = navigation.CurrentPage;
                else if (page is TabbedPage tabs)
                    inner = tabs.CurrentPage;
                if (inner == null)
                    return page;
                page = inner;
            }
        }

        class Disposer : IDisposable
        {
            readonly Action dispose;

            public Disposer(Action dispose) => this.dispose = dispose;

            public void Dispose() => dispose?.Invoke();
        }
    }
}
