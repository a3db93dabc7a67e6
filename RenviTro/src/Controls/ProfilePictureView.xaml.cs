/*
 * Shows a profile picture taken from the bound view model and reloads it when that model raises
 * its picture-changed event. Each binding-context change detaches handlers from the previous
 * model, loads the picture from the new one, then subscribes to it; a change event clears the
 * image and all image caches before reassigning the URI.
 */
using System;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Prism;
using Prism.Common;
using Prism.Commands;
using Prism.Navigation;
using Prism.AppModel;

using RenviTro.Services;
using RenviTro.ViewModels;
using Xamarin.Essentials;
using Rg.Plugins.Popup.Services;
using FFImageLoading;
using FFImageLoading.Cache;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;

namespace RenviTro.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class ProfilePictureView : ContentView
    {
        ProfilePictureViewModel VM { get; set; }

        public ProfilePictureView()
        {
            InitializeComponent();

            BindingContextChanged += ProfilePictureView_BindingContextChanged;
        }

        void ProfilePictureView_BindingContextChanged(object sender, EventArgs e)
        {
            // Unhook the old model first so it can no longer update this view after being
            // replaced.
            if (VM != null)
            {
                VM.Uploading -= ProfilePictureView_Uploading;
                VM.ProfilePictureChanged -= VM_ProfilePictureChanged;
            }

            // A direct cast: a context of another type throws, while null passes through and stops
            // here.
            VM = (ProfilePictureViewModel)BindingContext;
            
            if (VM == null)
            {
                return;
            }

            LoadProfilePicture(false);

            VM.Uploading += ProfilePictureView_Uploading;
            VM.ProfilePictureChanged += VM_ProfilePictureChanged;
        }

        void VM_ProfilePictureChanged(object sender, EventArgs e)
        {
            LoadProfilePicture(true);
        }

        void ProfilePictureView_Uploading(object sender, bool e)
        {
        }

        async void LoadProfilePicture(bool isChanged)
        {
            if (isChanged)
            {
                // Clearing Source first makes the later assignment a new value even when PPUri is
                // unchanged, and invalidating every cache type stops a stale cached copy from
                // being shown.
                imgProfile.Source = null;
                await ImageService.Instance.InvalidateCacheAsync(CacheType.All);
            }

            imgProfile.Source = VM.PPUri;
        }

    }
}
