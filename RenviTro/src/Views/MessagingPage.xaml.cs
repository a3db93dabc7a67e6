/*
 * Code-behind for a messaging page that, on its first appearance only, tells the bound view model
 * its tab was activated, and lets a menu button open or close a filter side drawer.
 */
using System;
using RenviTro.ViewModels;
using Plugin.Iconize;
using Telerik.XamarinForms.Primitives;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenviTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MessagingPage : ContentPage
    {
        /// <summary>
        /// Set on the first OnAppearing, so later appearances skip the activation call.
        /// </summary>
        private bool _tabWasLoaded;
        private IconButton menuButton;
        private RadSideDrawer filterMessagesMenu;
        private Grid filterOptionsGrid;

        public MessagingPage()
        {
            InitializeComponent();
            menuButton.Clicked += OnMenuTapped;
        }

        protected override void OnAppearing()
        {
            if (!_tabWasLoaded)
            {
                _tabWasLoaded = true;
                ((BaseViewModel)BindingContext).OnTabActivated(null);
            }
        }

        private void OnMenuTapped(object sender, EventArgs eventArgs)
        {
            // Toggles the drawer, so each tap flips it between open and closed.
            filterMessagesMenu.IsOpen = !filterMessagesMenu.IsOpen;
        }
    }
}
