namespace RenviTro.Templates {
	using Favorite.Platform.Controls;
	using Plugin.Iconize;
	using global::Xamarin.Forms;
	
	[global::Xamarin.Forms.Xaml.XamlFilePathAttribute("Templates/ProfileCreationTemplates.xaml")]
	[global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
	public partial class ProfileCreationTemplates: global::Xamarin.Forms.ResourceDictionary {
		
		private sealed partial class lj {
			
			/// <summary>
			/// Builds the availability step in grid rows 0–3: icon, title, subtitle, then the
			/// option rows and the date entry.
			/// </summary>
			internal object LoadDataTemplate() {
				var scrollView = new ExtendedScrollView();
				scrollView.Style = (Style)FindResource("profileItemScrollView");
				
				var grid = new Grid();
				grid.Style = (Style)FindResource("profileItemGridStyle");
				
				var headerIcon = new IconLabel();
				Grid.SetRow(headerIcon, 0);
				headerIcon.Text = "md-account-circle";
				headerIcon.HorizontalOptions = LayoutOptions.Center;
				headerIcon.VerticalOptions = LayoutOptions.Center;
				headerIcon.Style = (Style)FindResource("profileWizardIconStyle");
				grid.Children.Add(headerIcon);
				
				var titleLabel = new Label();
				Grid.SetRow(titleLabel, 1);
				titleLabel.Text = "What is your availability?";
				titleLabel.Style = (Style)FindResource("profileItemTitle");
				grid.Children.Add(titleLabel);
				
				var subTitleLabel = new Label();
				Grid.SetRow(subTitleLabel, 2);
				subTitleLabel.Text = "Enter your preferred start date...";
				subTitleLabel.Style = (Style)FindResource("profileItemSubTitle");
				grid.Children.Add(subTitleLabel);
				
				var dataContainer = new StackLayout();
				Grid.SetRow(dataContainer, 3);
				dataContainer.Style = (Style)FindResource("profileItemDataContainer");
				
				var fieldLabel = new Label();
				fieldLabel.Text = "When can you start?";
				fieldLabel.Style = (Style)FindResource("profileItemFieldLabel");
				dataContainer.Children.Add(fieldLabel);
				
				// The immediate option passes true, so its Fill argument is not used and its text
				// is centered by alignment instead.
				dataContainer.Children.Add(CreateOptionRow("StartImmediatelyOption", LayoutOptions.Fill, true));
				dataContainer.Children.Add(CreateOptionRow("StartInFutureOption", LayoutOptions.Center, false));
				
				var dateEntryContainer = new StackLayout();
				dateEntryContainer.Margin = new Thickness(0d);
				dateEntryContainer.Padding = new Thickness(0d);
				dateEntryContainer.Spacing = 5d;
				dateEntryContainer.HorizontalOptions = LayoutOptions.FillAndExpand;
				dateEntryContainer.VerticalOptions = LayoutOptions.FillAndExpand;
				// Hidden unless the view model sets ShowDateEntry, so the picker appears only for
				// the future-date option.
				dateEntryContainer.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowDateEntry"));
				
				var dateLabel = new Label();
				dateLabel.Text = "Select your start date";
				dateLabel.Style = (Style)FindResource("profileItemFieldLabel");
				dateLabel.FontSize = (double)FindResource("mediumFont");
				dateLabel.VerticalOptions = LayoutOptions.Start;
				dateEntryContainer.Children.Add(dateLabel);
				
				var datePicker = new DatePicker();
				datePicker.SetBinding(DatePicker.DateProperty, new Binding("CustomStartDate"));
				datePicker.Format = "MMMM d, yyyy";
				datePicker.VerticalOptions = LayoutOptions.Start;
				datePicker.Style = (Style)FindResource("profileItemFieldEntry");
				// MinimumDate is bound after Date. When the minimum is applied, DatePicker coerces
				// an earlier bound date up to that minimum.
				datePicker.SetBinding(DatePicker.MinimumDateProperty, new Binding("MinimumDate"));
				dateEntryContainer.Children.Add(datePicker);
				
				dataContainer.Children.Add(dateEntryContainer);
				grid.Children.Add(dataContainer);
				
				scrollView.Content = grid;
				return scrollView;
			}
			
			/// <summary>
			/// Builds one tappable radio-style row bound to the option at optionPath, which must
			/// expose Selected and Text. textVerticalOptions is applied only when
			/// centerTextAlignment is false.
			/// </summary>
			private StackLayout CreateOptionRow(string optionPath, LayoutOptions textVerticalOptions, bool centerTextAlignment) {
				var row = new StackLayout();
				row.Style = (Style)FindResource("profileItemDataContainerRow");
				
				var tapGesture = new TapGestureRecognizer();
				tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ItemTappedCommand"));
				// The command parameter is the option object itself, bound by path, so
				// ItemTappedCommand receives the option that was tapped rather than its name.
				tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(optionPath));
				row.GestureRecognizers.Add(tapGesture);
				
				var checkedIcon = new IconLabel();
				checkedIcon.Text = "md-radio-button-checked";
				checkedIcon.TextColor = (Color)FindResource("SecondaryColor");
				checkedIcon.VerticalOptions = LayoutOptions.Center;
				checkedIcon.Style = (Style)FindResource("iconLabelStyle");
				checkedIcon.SetBinding(VisualElement.IsVisibleProperty, new Binding(optionPath + ".Selected"));
				row.Children.Add(checkedIcon);
				
				var uncheckedIcon = new IconLabel();
				uncheckedIcon.Text = "md-radio-button-unchecked";
				uncheckedIcon.TextColor = (Color)FindResource("SecondaryColor");
				uncheckedIcon.VerticalOptions = LayoutOptions.Center;
				uncheckedIcon.Style = (Style)FindResource("iconLabelStyle");
				// The same Selected path drives both icons, with the unchecked one inverted, so
				// exactly one icon shows whenever Selected is a bool.
				uncheckedIcon.SetBinding(VisualElement.IsVisibleProperty, new Binding(optionPath + ".Selected", converter: (IValueConverter)FindResource("booleanInverseConverter")));
				row.Children.Add(uncheckedIcon);
				
				var optionLabel = new Label();
				optionLabel.SetBinding(Label.TextProperty, new Binding(optionPath + ".Text"));
				optionLabel.FontSize = (double)FindResource("mediumFont");
				// Centered rows align the text inside the label and leave its layout options at
				// their defaults. Other rows position the whole label instead.
				if (centerTextAlignment) {
					optionLabel.VerticalTextAlignment = TextAlignment.Center;
				}
				else {
					optionLabel.VerticalOptions = textVerticalOptions;
				}
				row.Children.Add(optionLabel);
				
				return row;
			}
			
			/// <summary>
			/// Returns the first match for the key, searching each entry of parentValues in order,
			/// then Application.Current.Resources. It returns null when nothing matches, so a
			/// missing key fails at the caller's cast, as an InvalidCastException for the Color and
			/// double casts, rather than here.
			/// </summary>
			private object FindResource(string key) {
				if (parentValues != null) {
					foreach (var parent in parentValues) {
						var dictionary = parent as ResourceDictionary;
						object value;
						// A parent that is a ResourceDictionary is searched directly. Any other
						// parent is searched only if it is a VisualElement with its own Resources.
						if (dictionary != null && dictionary.TryGetValue(key, out value)) {
							return value;
						}
						var element = parent as VisualElement;
						if (element != null && element.Resources != null && element.Resources.TryGetValue(key, out value)) {
							return value;
						}
					}
				}
				object applicationValue;
				if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out applicationValue)) {
					return applicationValue;
				}
				return null;
			}
		}
	}
}
