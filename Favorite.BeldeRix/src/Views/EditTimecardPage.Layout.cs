/*
 * Builds the timecard editing page in code: registers styles and an activity template selector,
 * then stacks a date label, an activity list and a save button, each bound to the auto-wired view
 * model.
 */
using Favorite.Platform.Controls;
using Favorite.BeldeRix.Templates;
using RenviTro.Converters;
using RenviTro.Themes;
using Prism.Mvvm;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Favorite.BeldeRix.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class EditTimecardPage : ContentPage
	{
		public EditTimecardPage()
		{
			InitializeComponent();
			ViewModelLocator.SetAutowireViewModel(this, true);
		}

		private void OpenMap_Tapped(object sender, EventArgs e)
		{
		}

		private void InitializeComponent()
		{
			var nameScope = NameScope.GetNameScope(this) ?? new NameScope();
			NameScope.SetNameScope(this, nameScope);
			nameScope.RegisterName("EditPage", this);

			var resources = new ResourceDictionary();
			Resources = resources;
			resources.MergedDictionaries.Add(new StandardTheme());
			resources.Add("BooleanInverseConverter", new BooleanInverseConverter());
			resources.Add("RowHeight", 45d);

			var boxViewSeparatorStyle = new Style(typeof(BoxView));
			boxViewSeparatorStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 1d });
			boxViewSeparatorStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.FillAndExpand });
			boxViewSeparatorStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Start });
			boxViewSeparatorStyle.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = GetResource(resources, "LightGray") });
			resources.Add("BoxViewSeparatorStyle", boxViewSeparatorStyle);

			var labelStyle = new Style(typeof(Label));
			labelStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Small, typeof(Label)) });
			labelStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.Black });
			labelStyle.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(5, 0, 0, 0) });
			labelStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = resources["RowHeight"] });
			labelStyle.Setters.Add(new Setter { Property = Label.VerticalTextAlignmentProperty, Value = TextAlignment.Center });
			labelStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.FillAndExpand });
			resources.Add("LabelStyle", labelStyle);

			var baseViewStyle = new Style(typeof(View));
			baseViewStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = resources["RowHeight"] });
			baseViewStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.CenterAndExpand });
			baseViewStyle.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(5, 0) });
			resources.Add("BaseViewStyle", baseViewStyle);

			var imageStyle = new Style(typeof(Image)) { BasedOn = baseViewStyle };
			imageStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.End });
			resources.Add("ImageStyle", imageStyle);

			var pickerStyle = new Style(typeof(Picker)) { BasedOn = baseViewStyle };
			pickerStyle.Setters.Add(new Setter { Property = Picker.TextColorProperty, Value = GetResource(resources, "ColoredText") });
			resources.Add("PickerStyle", pickerStyle);

			var disabledEntryStyle = new Style(typeof(Entry)) { BasedOn = baseViewStyle };
			disabledEntryStyle.Setters.Add(new Setter { Property = Entry.TextColorProperty, Value = GetResource(resources, "UneditableText") });
			resources.Add("DisabledEntryStyle", disabledEntryStyle);

			var timePickerStyle = new Style(typeof(TimePicker)) { BasedOn = baseViewStyle };
			timePickerStyle.Setters.Add(new Setter { Property = TimePicker.TextColorProperty, Value = GetResource(resources, "ColoredText") });
			resources.Add("TimePickerStyle", timePickerStyle);

			var durationPickerStyle = new Style(typeof(DurationPicker)) { BasedOn = timePickerStyle };
			resources.Add("DurationPickerStyle", durationPickerStyle);

			var entryStyle = new Style(typeof(Entry)) { BasedOn = baseViewStyle };
			entryStyle.Setters.Add(new Setter { Property = Entry.TextColorProperty, Value = GetResource(resources, "ColoredText") });
			resources.Add("EntryStyle", entryStyle);

			var emptyActivityTemplate = CreateActivityItemTemplate();
			resources.Add("EmptyActivityTemplate", emptyActivityTemplate);

			var activityTemplate = CreateActivityTemplate();
			resources.Add("ActivityTemplate", activityTemplate);

			var timecardActivityTemplates = new EditTimecardActivityTemplateSelector
			{
				Activity = activityTemplate,
				Placeholder = emptyActivityTemplate
			};
			resources.Add("timecardActivityTemplates", timecardActivityTemplates);

			ViewModelLocator.SetAutowireViewModel(this, true);
			Title = "Edit Timecard";
			AutomationId = "Page_Title";

			var saveItem = new ToolbarItem { Text = "Save", IconImageSource = "ic_menu_save.png" };
			saveItem.SetBinding(MenuItem.CommandProperty, "SaveTimeCardCommand");
			ToolbarItems.Add(saveItem);

			var floatItem = new ToolbarItem { Text = "Save", IconImageSource = "ic_menu_clock.png" };
			floatItem.SetBinding(MenuItem.CommandProperty, "AddFloatCommand");
			ToolbarItems.Add(floatItem);

			var layout = new StackLayout
			{
				Margin = new Thickness(10, 5),
				Padding = new Thickness(0),
				Spacing = 0,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};

			var dateLabel = new Label
			{
				Margin = new Thickness(0, 5, 0, 10),
				HorizontalOptions = LayoutOptions.Start,
				FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
				TextColor = (Color)GetResource(resources, "DarkText")
			};
			dateLabel.SetBinding(Label.TextProperty, "TimecardDate");
			layout.Children.Add(dateLabel);

			var listView = new ExtendedListView
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				HasUnevenRows = true,
				SeparatorVisibility = SeparatorVisibility.None
			};
			nameScope.RegisterName("ActivitiesListView", listView);
			listView.SetValue(ExtendedListView.DisableSelectedItemProperty, true);
			listView.SetBinding(ListView.ItemsSourceProperty, "Activities");
			listView.ItemTemplate = timecardActivityTemplates;
			layout.Children.Add(listView);

			var saveButton = new Button
			{
				Text = "",
				Margin = new Thickness(0, 5, 0, 0),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.End,
				FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Button)),
				BackgroundColor = (Color)GetResource(resources, "ButtonColor"),
				TextColor = (Color)GetResource(resources, "ButtonTextColor")
			};
			saveButton.SetBinding(Button.CommandProperty, "SaveTimeCardCommand");

			var nextTrigger = new DataTrigger(typeof(Button)) { Binding = new Binding("IsMealPageVisible"), Value = "true" };
			nextTrigger.Setters.Add(new Setter { Property = Button.TextProperty, Value = "Next" });
			saveButton.Triggers.Add(nextTrigger);

			var doneTrigger = new DataTrigger(typeof(Button)) { Binding = new Binding("IsMealPageVisible"), Value = "false" };
			doneTrigger.Setters.Add(new Setter { Property = Button.TextProperty, Value = "Done" });
			saveButton.Triggers.Add(doneTrigger);

			layout.Children.Add(saveButton);

			EditPage = this;
			ActivitiesListView = listView;

			Content = layout;
		}

		private static object GetResource(ResourceDictionary resources, string key)
		{
			if (resources.TryGetValue(key, out object value))
				return value;
			// Keys missing from the page dictionary are looked up in the application-wide
			// resources.
			return Application.Current.Resources[key];
		}
	}
}
