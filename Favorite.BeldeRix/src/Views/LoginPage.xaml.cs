/*
 * Login page code-behind: pressing Return moves focus from username to password, then to the login
 * control, and also runs the bound view model's login command.
 */
using System;
using RenviTro.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Favorite.BeldeRix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        public LoginPage()
        {
            InitializeComponent();
        }
        void Username_OnCompleted(object sender, EventArgs e)=> Password.Focus();

        void Password_OnCompleted(object sender, EventArgs e)
        {
            Login.Focus();
            // Only runs when the binding context is a LoginPageViewModel whose command allows
            // execution; otherwise just focus moves.
            if (BindingContext is LoginPageViewModel vm && vm.LoginCommand.CanExecute())
                vm.LoginCommand.Execute();
        }
    }
}
