namespace RenviTro.Views
{
    using RenviTro.Dtos;
    using RenviTro.ViewModels;
    using RenviTro.Views;
    using global::Xamarin.Forms;

    /// <summary>
    /// Pay history detail page.
    /// </summary>
    public partial class PayHistoryDetailPage : ContentPage
    {

    }
}
