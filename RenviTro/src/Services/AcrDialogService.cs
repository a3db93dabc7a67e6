/*
 * Wraps the Acr.UserDialogs singleton behind IDialogService and adds a process-wide switch,
 * RejectDialog, that turns most dialogs off. While the switch is set, the action sheet, alert,
 * confirm and toast calls skip the UI and return fixed results, so callers awaiting them carry on
 * without user input. Progress ignores the switch and always builds a real indeterminate progress
 * dialog. It wraps that dialog in AcrDialogServiceProgressResult, which callers use to check
 * visibility, hide or dispose it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;

namespace RenviTro.Services
{
    public class AcrDialogService : IDialogService
    {
        /// <summary>
        /// Static, so setting it changes every instance at once. It is read on each call, so
        /// flipping it affects only dialogs opened afterwards.
        /// </summary>
        public static bool RejectDialog { get; set; }

        public Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons)
        {
            // When rejected, resolves after 10 ms with an empty string rather than any button
            // text, so callers should treat "" as no choice.
            if (RejectDialog)
                return Task.Delay(10).ContinueWith(t => "");
            return UserDialogs.Instance.ActionSheetAsync(title, cancel, destructive, cancelToken, buttons);
        }

        public IDisposable Alert(string message, string title = null, string okText = null)
        {
            // Rejected synchronous dialogs return null instead of a disposable, so callers must
            // null-check before disposing.
            if (RejectDialog)
                return null;
            return UserDialogs.Instance.Alert(message, title, okText);
        }

        public Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null)
        {
            if (RejectDialog)
                return Task.Delay(1);
            return UserDialogs.Instance.AlertAsync(message, title, okText, cancelToken);
        }

        public Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null)
        {
            // A rejected confirmation reads as the user declining.
            if (RejectDialog)
                return Task.Delay(1).ContinueWith(t => false);
            return UserDialogs.Instance.ConfirmAsync(message, title, okText, cancelText, cancelToken);
        }

        public IDialogServiceProgressResult Progress(string title = null, Action onCancel = null, string cancelText = null, bool show = true)
        {
            // Not deterministic, so no percentage is shown. With show false the dialog is created
            // but not displayed until the caller shows it.
            var config = new ProgressDialogConfig()
                                .SetTitle(title)
                                .SetIsDeterministic(false)
                                .SetMaskType(MaskType.Black)
                                .SetCancel(cancelText, onCancel)
                                .SetAutoShow(show);

            return new AcrDialogServiceProgressResult(UserDialogs.Instance.Progress(config));
        }

        public IDisposable Toast(string title, TimeSpan? dismissTimer = null)
        {
            if (RejectDialog)
                return null;
            return UserDialogs.Instance.Toast(title, dismissTimer);
        }
    }

    /// <summary>
    /// Exposes the underlying IProgressDialog so callers can reach members the interface does not
    /// surface.
    /// </summary>
    public class AcrDialogServiceProgressResult : IDialogServiceProgressResult, IDisposable
    {
        public IProgressDialog ProgressDialog { get; }

        public AcrDialogServiceProgressResult(IProgressDialog progressDialog)
        {
            ProgressDialog = progressDialog;
        }
  
        public bool IsShowing => ProgressDialog.IsShowing;

        public void Hide()
        {
            ProgressDialog.Hide();
        }

        public void Dispose()
        {
            // Only Dispose tolerates a null dialog; IsShowing and Hide dereference it directly.
            ProgressDialog?.Dispose();
        }
    }
}
