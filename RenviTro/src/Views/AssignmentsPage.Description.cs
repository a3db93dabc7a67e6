using Xamarin.Forms;

namespace RenviTro.Views
{
    /// <summary>
    /// 勤務シフト検索　一覧画面
    /// </summary>
    public partial class AssignmentsPage : ContentPage
    {
    }
}
