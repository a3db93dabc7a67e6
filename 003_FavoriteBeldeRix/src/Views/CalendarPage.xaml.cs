using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Favorite.BeldeRix.ViewModels;
using Prism.Events;

namespace Favorite.BeldeRix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CalendarPage : ContentPage
    {
        public CalendarPage()
        {
            InitializeComponent();
        }
        
        SubscriptionToken SubscriptionToken;

        protected override void OnAppearing()        
        {            
            var vm = BindingContext as CalendarPageViewModel;                        
            this.SubscriptionToken = vm.EventAggregator.GetEvent<PubSubEvent<Xamarin.ViewModels.CalendarPageItemViewModel>>().Subscribe(item =>{
                // The continuation runs on a pool thread, so the scroll is posted back to the main
                // thread; the one-millisecond delay makes it run after the publish call returns.
                Task.Delay(1).ContinueWith(t => { Device.BeginInvokeOnMainThread(()=>{
                    this.CalendarItems.ScrollTo(item,ScrollToPosition.Start,true);
                });});                
            });
        }
        protected override void OnDisappearing()
        {            

            if(this.SubscriptionToken!=null)
            {
                var vm = BindingContext as CalendarPageViewModel;                        
                if(vm == null)
                    return;
                // Paired with the subscribe in OnAppearing so the page reacts only while shown;
                // clearing the token makes a repeated call do nothing.
                vm.EventAggregator.GetEvent<PubSubEvent<Xamarin.ViewModels.CalendarPageItemViewModel>>().Unsubscribe(this.SubscriptionToken);
                this.SubscriptionToken = null;
            }
        }
       
    }
}
