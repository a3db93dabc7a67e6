/*
 * Builds the results page in code: a grouped list that picks each row's order template through a
 * selector, above Re-match and Done buttons bound to commands.
 */
using Favorite.Platform.Controls;
using RenviTro.Converters;
using RenviTro.TempleteSelectors;
using RenviTro.Themes;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace RenviTro.Views
{
    /// <summary>
    /// Class for search shifts items view page.
    /// </summary>
    public partial class MatchingResultsPage
    {
        private void InitializeComponent()
        {
            var nameScope = NameScope.GetNameScope(this) ?? new NameScope();
            NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("MatchResultsPage", this);
            if (StyleId == null)
            {
                StyleId = "MatchResultsPage";
            }
            MatchResultsPage = this;

            var resources = new ResourceDictionary();
            Resources = resources;
            resources.MergedDictionaries.Add(new StandardTheme());

            var headerLabelStyle = new Style(typeof(Label));
            headerLabelStyle.Setters.Add(new Setter
            {
                Property = Label.FontSizeProperty,
                Value = Device.GetNamedSize(NamedSize.Small, typeof(Label))
            });
            headerLabelStyle.Setters.Add(new Setter
            {
                Property = Label.TextColorProperty,
                Value = GetStaticResource("LightColorText")
            });
            headerLabelStyle.Setters.Add(new Setter
            {
                Property = Label.FontAttributesProperty,
                Value = FontAttributes.Bold
            });
            resources.Add("ContractDirectHireHeaderLabelStyle", headerLabelStyle);
            resources.Add("BooleanInverseConverter", new BooleanInverseConverter());

            var matchesGroupHeaderTemplate = new DataTemplate(LoadMatchesGroupHeaderTemplate);
            resources.Add("MatchesGroupHeaderTemplate", matchesGroupHeaderTemplate);
            var perDiemOrderTemplate = new DataTemplate(LoadPerDiemOrderTemplate);
            resources.Add("PerDiemOrderTemplate", perDiemOrderTemplate);
            var directHireOrderTemplate = new DataTemplate(LoadDirectHireOrderTemplate);
            resources.Add("DirectHireOrderTemplate", directHireOrderTemplate);
            var contractOrderTemplate = new DataTemplate(LoadContractOrderTemplate);
            resources.Add("ContractOrderTemplate", contractOrderTemplate);

            var searchResultTemplateSelector = new MatchResultTemplateSelector
            {
                PerDiem = perDiemOrderTemplate,
                DirectHire = directHireOrderTemplate,
                Contract = contractOrderTemplate
            };
            resources.Add("SearchResultTemplateSelector", searchResultTemplateSelector);

            Title = "Results";
            AutomationId = "Page_Title";

            var grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var resultsList = new ExtendedListView();
            Grid.SetRow(resultsList, 0);
            resultsList.SetValue(ExtendedListView.DisableSelectedItemProperty, true);
            resultsList.SetBinding(ListView.ItemsSourceProperty, "ShiftsResultList");
            resultsList.ItemTemplate = (DataTemplate)GetStaticResource("SearchResultTemplateSelector");
            resultsList.HasUnevenRows = true;
            resultsList.SeparatorVisibility = SeparatorVisibility.None;
            resultsList.SeparatorColor = Color.Transparent;
            resultsList.IsGroupingEnabled = true;
            resultsList.Margin = new Thickness(10);
            resultsList.GroupHeaderTemplate = new DataTemplate(LoadListGroupHeaderTemplate);
            grid.Children.Add(resultsList);

            var buttonsLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Padding = new Thickness(20, 5, 20, 5),
                Spacing = 10
            };
            Grid.SetRow(buttonsLayout, 1);

            var rematchButton = new Button
            {
                WidthRequest = 100,
                Text = "Re-match"
            };
            rematchButton.SetBinding(Button.CommandProperty, "RematchCommand");
            rematchButton.Style = (Style)GetStaticResource("buttonStyle");
            buttonsLayout.Children.Add(rematchButton);

            var doneButton = new Button
            {
                WidthRequest = 100,
                Text = "Done"
            };
            doneButton.SetBinding(Button.CommandProperty, "DoneCommand");
            doneButton.Style = (Style)GetStaticResource("buttonStyle");
            buttonsLayout.Children.Add(doneButton);

            grid.Children.Add(buttonsLayout);

            Content = grid;
        }

        private object GetStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }
            // Falls back to application resources; a key found in neither gives null, which the
            // casts in InitializeComponent pass on unchanged.
            if (Application.Current != null && Application.Current.Resources != null
                && Application.Current.Resources.TryGetValue(key, out value))
            {
                return value;
            }
            return null;
        }
    }
}
