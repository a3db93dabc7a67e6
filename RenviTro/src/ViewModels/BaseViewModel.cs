using System;
using System.Threading;
using System.Threading.Tasks;
using RenviTro.Services;
using Prism.Common;
using Prism.Navigation;
using RenviTro.Helpers;
using StaffingDTO.Common;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace RenviTro.ViewModels
{
    /// <summary>
    /// A base view model with abilities shared by all view models throughout the app.
    /// </summary>
    public abstract class BaseViewModel : ExtendedBindableBase, INavigationAware, INavigatedAware, IInitialize
    {
        protected IDialogService DialogService { get; }

        protected IConnectivityService ConnectivityService { get; }

        /// <summary>
        /// connectivityService may be null. Derived classes must check it before use.
        /// </summary>
        protected BaseViewModel(IDialogService dialogService, IConnectivityService connectivityService = null)
        {
            DialogService = dialogService;
            ConnectivityService = connectivityService;
        }

        /// <summary>
        /// The explicit interface calls start the async overrides and do not await them.
        /// </summary>
        void INavigatedAware.OnNavigatedFrom(INavigationParameters parameters)
        {
            OnNavigatedFrom(parameters);
        }

        public virtual Task OnNavigatedFrom(INavigationParameters parameters)
        {
            return Task.CompletedTask;
        }

        void INavigatedAware.OnNavigatedTo(INavigationParameters parameters)
        {
            OnNavigatedTo(parameters);
        }

        public virtual Task OnNavigatedTo(INavigationParameters parameters)
        {
            return Task.CompletedTask;
        }

        #region Progress Dialog Helper Functions

        //
        // All runner functions show a progress dialog with the given title while the task runs, and hide it
        //     once the task has finished.
        // 
        // Parameters: 
        //    1) title == title of the dialog to show.
        // 
        // Notes: 
        //    1) The overload taking an object passes the given data object on to the task.
        //
        //    2) The result of the task is returned as ProgressResult.
        //

        /// <see cref="RunTaskWithProgressDialog(System.Func{object,System.Threading.Tasks.Task{RenviTro.Helpers.ProgressResult}},string,object)"/>
        protected async Task<ProgressResult> RunTaskWithProgressDialog(Func<Task<ProgressResult>> func, string title = "")
        {
            // The following line fixes a race condition:
            await Task.Delay(1);
            var result = await RunTaskWithProgressDialogRunner(func, title);
            // The following line fixes a race condition:
            await Task.Delay(1);
            return result;
        }

        /// <summary>
        /// The task is started first, and the dialog then polls until the wrapper cancels the token
        /// in its finally block. Because of that, .Result is only read once the task has completed,
        /// and a fault surfaces here.
        /// </summary>
        private async Task<ProgressResult> RunTaskWithProgressDialogRunner(Func<Task<ProgressResult>> func, string title)
        {
            var tokenSource = new CancellationTokenSource();
            var taskResult = LongRunningTaskWrapper(tokenSource, func);

            await ShowProgressDialogAsync(tokenSource.Token, title);
            return taskResult.Result;
        }

        private async Task<ProgressResult> LongRunningTaskWrapper(CancellationTokenSource tokenSource, Func<Task<ProgressResult>> func)
        {
            try
            {
                return await func();
            }
            finally
            {
                // Cancelling in finally ends the dialog loop even when func throws. Without it,
                // the dialog would never close.
                tokenSource.Cancel();
            }
        }

        private async Task ShowProgressDialogAsync(CancellationToken token, string title)
        {
            using (var dlg = DialogService.Progress(title))
            {
                // Idle while the task is still running.
                while (!token.IsCancellationRequested)
                {
                    try
                    {
                        // No token is passed to Delay, so the loop just re-checks the flag every
                        // 10 ms, and the dialog closes up to about 10 ms after the task ends.
                        await Task.Delay(TimeSpan.FromMilliseconds(10));
                    }
                    catch (Exception e)
                    {
                        // Ignore purposeful cancel.
                        var str = e.Message;
                    }
                }

                // Hide the dialog:
                if (dlg != null)
                {
                    dlg.Hide();

                    // Fix the following race condition for Android:
                    while (dlg.IsShowing)
                        await Task.Delay(1000);
                }
            }
        }

        ///<summary>
        /// This function runs a task while showing a progress dialog, passing the given data object to the task.
        /// </summary>
        protected async Task<ProgressResult> RunTaskWithProgressDialog(Func<object, Task<ProgressResult>> func, string title = "", object data = null)
        {
            // The following line fixes a race condition:
            await Task.Delay(1);
            var result = await RunTaskWithProgressDialogRunner(func, title, data);
            // The following line fixes a race condition:
            await Task.Delay(1);
            return result;
        }

        private async Task<ProgressResult> RunTaskWithProgressDialogRunner(Func<object, Task<ProgressResult>> func, string title, object data = null)
        {
            var tokenSource = new CancellationTokenSource();
            var taskResult = LongRunningTaskWrapper(tokenSource, func, data);

            await ShowProgressDialogAsync(tokenSource.Token, title);
            return taskResult.Result;
        }

        private async Task<ProgressResult> LongRunningTaskWrapper(CancellationTokenSource tokenSource, Func<object, Task<ProgressResult>> func, object data = null)
        {
            try
            {
                return await func(data);
            }
            finally
            {
                tokenSource.Cancel();
            }
        }
        #endregion

        #region Prism Initialize Functions
        /// <summary>
        /// Prism's IInitialize hook starts OnNavigatingTo without awaiting it.
        /// </summary>
        public void Initialize(INavigationParameters parameters)
        {
            OnNavigatingTo(parameters);
        }

        public virtual Task OnNavigatingTo(INavigationParameters parameters)
        {
            return Task.CompletedTask;
        }
        #endregion

        public virtual Task OnTabActivated(NavigationParameters parameters)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Called by a page when the user selects an item of its list; a view model that acts on
        /// the selection overrides it.
        /// </summary>
        public virtual Task SelectItem(object item)
        {
            return Task.CompletedTask;
        }
    }
}
