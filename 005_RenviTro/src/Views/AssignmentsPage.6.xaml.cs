using Favorite.Menu;
using Favorite.Model.Assignment;
using Favorite.ViewModel.AssignmentSearch;
using Prism.Navigation;
using Prism.Services;
using Telerik.XamarinForms.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenviTro.Views
{
    /// <summary>
    /// 勤務シフト検索　一覧画面
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AssignmentsPage : ContentPage
    {
    }
}
