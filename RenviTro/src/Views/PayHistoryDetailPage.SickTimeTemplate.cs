/*
 * Builds the pay history detail page. After loading the compiled XAML, it registers a code-built
 * row template for sick time entries in the page resources, then creates the page's view model,
 * binds it and initializes it. The template lays out one grid row per item, with columns for plan
 * name, accrued, reduced and balance bound to SickTimeDto properties.
 */
using RenviTro.Dtos;
using RenviTro.ViewModels;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenviTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [XamlFilePath("Views/PayHistory/PayHistoryDetailPage.xaml")]
    public partial class PayHistoryDetailPage : ContentPage
    {
		public PayHistoryDetailPage()
		{
			InitializeComponent();

			// This is set after InitializeComponent, so it replaces any entry with the same key
			// loaded from the XAML.
			Resources["SickTimeTemplate"] = CreateSickTimeTemplate();

			var payDetailViewmodel = new PayHistoryDetailPageViewModel();
			this.BindingContext = payDetailViewmodel;

            // Initialize runs only after binding, so the page is already bound to the view model
            // when it runs.
            payDetailViewmodel.Initialize();
		}

		private static DataTemplate CreateSickTimeTemplate()
		{
			// The factory runs for each cell created, so every row gets its own grid and labels.
			return new DataTemplate(() =>
			{
				var grid = new Grid();
				// The plan name takes two star shares and the other columns one each, so a
				// 500-unit row splits 200/100/100/100.
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

				var planNameLabel = new Label();
				planNameLabel.SetBinding(Label.TextProperty, nameof(SickTimeDto.PlanName));
				grid.Children.Add(planNameLabel, 0, 0);

				var accruedLabel = new Label();
				accruedLabel.SetBinding(Label.TextProperty, nameof(SickTimeDto.Accrued));
				grid.Children.Add(accruedLabel, 1, 0);

				var reducedLabel = new Label();
				reducedLabel.SetBinding(Label.TextProperty, nameof(SickTimeDto.Reduced));
				grid.Children.Add(reducedLabel, 2, 0);

				var balanceLabel = new Label();
				balanceLabel.SetBinding(Label.TextProperty, nameof(SickTimeDto.Balance));
				grid.Children.Add(balanceLabel, 3, 0);

				return new ViewCell { View = grid };
			});
		}
    }
}
