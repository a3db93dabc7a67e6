/*
 * Contract for user dialogs: action sheets, alerts, confirmations, progress indicators and toasts.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace RenviTro.Services
{
    public interface IDialogService
    {
        /// <summary>
        /// Because cancelToken sits before the params array, positional button labels need a
        /// cancelToken argument first, e.g. ActionSheetAsync(title, cancel, null, null, "A", "B").
        /// </summary>
        Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons);
        IDisposable Alert(string message, string title = null, string okText = null);
        Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null);
        Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null);
        /// <summary>
        /// The progress handle is IDisposable and can also be closed with Hide; IsShowing reports
        /// its current state.
        /// </summary>
        IDialogServiceProgressResult Progress(string title = null, Action onCancel = null, string cancelText = null, bool show = true);
        IDisposable Toast(string title, TimeSpan? dismissTimer = null);
    }

    public interface IDialogServiceProgressResult : IDisposable
    {
        bool IsShowing { get; }
        void Hide();
    }
}
