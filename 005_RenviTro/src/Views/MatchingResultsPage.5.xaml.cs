using System.Runtime.CompilerServices;
using FFImageLoading;
using FFImageLoading.Transformations;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using RenviTro.Controls;
using Favorite.StaffingDTO;

namespace RenviTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MatchingResultsPage : ContentPage
    {
    }
}
