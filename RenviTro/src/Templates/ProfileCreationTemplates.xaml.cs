/*
 * Builds the profile-creation wizard pages in code and stores them as five data templates in a
 * resource dictionary. The constructor merges the shared list-item templates and two themes,
 * registers a boolean-inverse converter, and then stores each template under a key. Each template
 * uses a loader's LoadDataTemplate as its factory, so every use of a template builds a new view
 * tree. Every page has the same layout: a scroll view holding a grid, with an icon, a title and a
 * subtitle in rows 0 to 2 and the page's inputs in row 3. Styles, colors, fonts and converters are
 * looked up by key when a page is built, first in this dictionary or the loader's parent values
 * and then in the application's resources. Controls bind by path name to whatever binding context
 * the created view receives.
 */
using System.Collections.Generic;
using Favorite.Platform.Controls;
using Plugin.Iconize;
using RenviTro.Controls;
using RenviTro.Converters;
using RenviTro.Themes;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenviTro.Templates
{
    [XamlFilePath("Templates/ProfileCreationTemplates.xaml")]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfileCreationTemplates : ResourceDictionary
    {
        /// <summary>
        /// All entries are registered here, so the dictionary is complete once construction
        /// returns. The styles and other resources a page uses are not looked up until its template
        /// is instantiated.
        /// </summary>
        public ProfileCreationTemplates()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The merged dictionaries are added first, so style and template keys are reachable
        /// through this dictionary's own TryGetValue, which also searches merged dictionaries.
        /// Every key added here must be unique, because ResourceDictionary.Add throws
        /// ArgumentException on a duplicate key.
        /// </summary>
        private void InitializeComponent()
        {
            MergedDictionaries.Add(new SelectionListItemTemplates());
            MergedDictionaries.Add(new StandardTheme());
            MergedDictionaries.Add(new ProfileCreationTheme());

            Add("booleanInverseConverter", new BooleanInverseConverter());

            Add("typeOfWorkTemplate", new DataTemplate(new TypeOfWorkTemplateLoader { root = this }.LoadDataTemplate));
            Add("classAndAreaTemplate", new DataTemplate(new ClassAndAreaTemplateLoader { root = this, parentValues = new object[] { this } }.LoadDataTemplate));
            Add("preferredLocationTemplate", new DataTemplate(new PreferredLocationTemplateLoader { root = this, parentValues = new object[] { this } }.LoadDataTemplate));
            Add("preferredShiftTemplate", new DataTemplate(new PreferredShiftTemplateLoader { root = this }.LoadDataTemplate));
            Add("preferredStartDateTemplate", new DataTemplate(new PreferredStartDateTemplateLoader { root = this, parentValues = new object[] { this } }.LoadDataTemplate));
        }

        private sealed partial class TypeOfWorkTemplateLoader
        {
            /// <summary>
            /// This is the dictionary that owns the page builder. It must be set before the
            /// template is used, or LoadDataTemplate throws NullReferenceException.
            /// </summary>
            internal ProfileCreationTemplates root;

            internal object LoadDataTemplate()
            {
                // Delegates to the outer class, so this template and CreateWorkTypeTemplate build
                // the same page.
                return root.LoadWorkTypeView();
            }
        }

        /// <summary>
        /// Each call allocates a new DataTemplate with the same factory as the typeOfWorkTemplate
        /// entry. That instance is separate from the one stored in this dictionary.
        /// </summary>
        internal DataTemplate CreateWorkTypeTemplate()
        {
            return new DataTemplate(this.LoadWorkTypeView);
        }

        /// <summary>
        /// Builds the type-of-work page: the three header rows, then a RepeaterView that renders
        /// ListItems with the checkbox item template and sends a selected item to
        /// ItemTappedCommand. Both paths are resolved against the binding context of the created
        /// view. A path that context lacks leaves the binding empty instead of throwing.
        /// </summary>
        private object LoadWorkTypeView()
        {
            var scrollView = new ExtendedScrollView();
            var grid = new Grid();

            // FindResource throws if the key is absent. The casts throw InvalidCastException if
            // the key resolves to a value of another type.
            scrollView.Style = (Style)this.FindResource("profileItemScrollView");
            grid.Style = (Style)this.FindResource("profileItemGridStyle");

            var icon = new IconLabel
            {
                Text = "md-account-circle",
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Style = (Style)this.FindResource("profileWizardIconStyle")
            };
            // The same row indices are used on every page in this dictionary: 0 for the icon, 1
            // for the title, 2 for the subtitle and 3 for the content.
            Grid.SetRow(icon, 0);
            grid.Children.Add(icon);

            var title = new Label
            {
                Text = "What type of work are you interested in?",
                Style = (Style)this.FindResource("profileItemTitle")
            };
            Grid.SetRow(title, 1);
            grid.Children.Add(title);

            var subTitle = new Label
            {
                Text = "Select which type of work you are interested in...",
                Style = (Style)this.FindResource("profileItemSubTitle")
            };
            Grid.SetRow(subTitle, 2);
            grid.Children.Add(subTitle);

            var repeater = new RepeaterView
            {
                Margin = new Thickness(15d, 0d)
            };
            Grid.SetRow(repeater, 3);
            repeater.SetBinding(RepeaterView.ItemsSourceProperty, "ListItems");
            // This template key is not added in this class, so it must come from a merged
            // dictionary or from the application resources.
            repeater.ItemTemplate = (DataTemplate)this.FindResource("checkboxListItemTemplate");
            repeater.SetBinding(RepeaterView.SelectedItemCommandProperty, "ItemTappedCommand");
            grid.Children.Add(repeater);

            scrollView.Content = grid;
            return scrollView;
        }

        /// <summary>
        /// Searches this dictionary, including the dictionaries merged into it, and then
        /// Application.Current.Resources. If neither has the key it throws KeyNotFoundException
        /// with the key in the message. For example, a style found only in the application
        /// resources is returned by the second check, and a key found in neither throws.
        /// </summary>
        private object FindResource(string key)
        {
            object value;
            if (this.TryGetValue(key, out value))
                return value;
            // The null checks let the lookup run when no application object exists. In that case a
            // miss in this dictionary goes straight to the throw.
            if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            throw new KeyNotFoundException("StaticResource not found for key " + key);
        }

        private sealed partial class ClassAndAreaTemplateLoader
        {
            /// <summary>
            /// These are searched in order before the application resources, and the array is set
            /// to { this } when the template is created. Entries that are not a ResourceDictionary
            /// are skipped. A null array makes FindStaticResource throw NullReferenceException at
            /// the foreach.
            /// </summary>
            internal object[] parentValues;
            internal ProfileCreationTemplates root;

            /// <summary>
            /// Builds the specialties page: a discipline row and a specialties row, each tappable
            /// to open a modal, plus a loading panel that shares grid row 3 with them.
            /// </summary>
            internal object LoadDataTemplate()
            {
                ExtendedScrollView scrollView = new ExtendedScrollView();
                scrollView.Style = (Style)FindStaticResource("profileItemScrollView");

                Grid grid = new Grid();
                grid.Style = (Style)FindStaticResource("profileItemGridStyle");

                IconLabel headerIcon = new IconLabel();
                headerIcon.SetValue(Grid.RowProperty, 0);
                headerIcon.Text = "md-account-circle";
                headerIcon.HorizontalOptions = LayoutOptions.Center;
                headerIcon.VerticalOptions = LayoutOptions.Center;
                headerIcon.Style = (Style)FindStaticResource("profileWizardIconStyle");
                grid.Children.Add(headerIcon);

                Label titleLabel = new Label();
                titleLabel.SetValue(Grid.RowProperty, 1);
                titleLabel.Text = "Specialties";
                titleLabel.Style = (Style)FindStaticResource("profileItemTitle");
                grid.Children.Add(titleLabel);

                Label subTitleLabel = new Label();
                subTitleLabel.SetValue(Grid.RowProperty, 2);
                subTitleLabel.Text = "Tell us what makes you special...";
                subTitleLabel.Style = (Style)FindStaticResource("profileItemSubTitle");
                grid.Children.Add(subTitleLabel);

                StackLayout dataContainer = new StackLayout();
                dataContainer.SetValue(Grid.RowProperty, 3);
                dataContainer.Style = (Style)FindStaticResource("profileItemDataContainer");
                // Visibility comes from IsLoading passed through booleanInverseConverter. The
                // loading panel further down binds IsLoading to visibility directly, and both
                // panels sit in row 3 of the grid.
                dataContainer.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("IsLoading", converter: (IValueConverter)FindStaticResource("booleanInverseConverter")));

                Label disciplineLabel = new Label();
                disciplineLabel.Text = "Discipline/Degree";
                disciplineLabel.Style = (Style)FindStaticResource("profileItemFieldLabel");
                dataContainer.Children.Add(disciplineLabel);

                StackLayout disciplineRow = new StackLayout();
                disciplineRow.Style = (Style)FindStaticResource("profileItemDataContainerRow");
                // Tapping anywhere in the row, on the icon or the text, runs
                // OpenClassificationsModalCommand from the binding context with no command
                // parameter.
                TapGestureRecognizer disciplineTap = new TapGestureRecognizer();
                disciplineTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("OpenClassificationsModalCommand"));
                disciplineRow.GestureRecognizers.Add(disciplineTap);

                IconLabel disciplineIcon = new IconLabel();
                disciplineIcon.Text = "md-add-circle";
                disciplineIcon.HorizontalOptions = LayoutOptions.Center;
                disciplineIcon.VerticalOptions = LayoutOptions.Start;
                disciplineIcon.Style = (Style)FindStaticResource("iconLabelStyle");
                // The unboxing cast requires SecondaryColor to be stored as a Color. A value of
                // any other type throws InvalidCastException.
                disciplineIcon.TextColor = (Color)FindStaticResource("SecondaryColor");
                disciplineRow.Children.Add(disciplineIcon);

                Label disciplineValue = new Label();
                disciplineValue.SetBinding(Label.TextProperty, new Binding("SelectedClassificationsText"));
                disciplineValue.FontAttributes = FontAttributes.None;
                // Unboxing needs the exact type, so mediumFont must be stored as a double. A font
                // size stored as the int 16, for example, would throw InvalidCastException here.
                disciplineValue.FontSize = (double)FindStaticResource("mediumFont");
                disciplineValue.HorizontalOptions = LayoutOptions.Start;
                disciplineValue.VerticalOptions = LayoutOptions.Center;
                // The trigger makes the text italic while ClassificationsSelected matches the
                // trigger value "False". When the value stops matching, the trigger removes its
                // setter and the label goes back to the FontAttributes.None set above.
                DataTrigger disciplineTrigger = new DataTrigger(typeof(Label));
                disciplineTrigger.Binding = new Binding("ClassificationsSelected");
                disciplineTrigger.Value = "False";
                disciplineTrigger.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Italic });
                disciplineValue.Triggers.Add(disciplineTrigger);
                disciplineRow.Children.Add(disciplineValue);
                dataContainer.Children.Add(disciplineRow);

                Label specialtiesLabel = new Label();
                specialtiesLabel.Text = "Specialties";
                specialtiesLabel.Style = (Style)FindStaticResource("profileItemFieldLabel");
                dataContainer.Children.Add(specialtiesLabel);

                // This row repeats the discipline row's layout, but binds
                // OpenSpecialtiesModalCommand, SelectedAreasText and AreasSelected instead.
                StackLayout specialtiesRow = new StackLayout();
                specialtiesRow.Style = (Style)FindStaticResource("profileItemDataContainerRow");
                TapGestureRecognizer specialtiesTap = new TapGestureRecognizer();
                specialtiesTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("OpenSpecialtiesModalCommand"));
                specialtiesRow.GestureRecognizers.Add(specialtiesTap);

                IconLabel specialtiesIcon = new IconLabel();
                specialtiesIcon.Text = "md-add-circle";
                specialtiesIcon.HorizontalOptions = LayoutOptions.Center;
                specialtiesIcon.VerticalOptions = LayoutOptions.Start;
                specialtiesIcon.Style = (Style)FindStaticResource("iconLabelStyle");
                specialtiesIcon.TextColor = (Color)FindStaticResource("SecondaryColor");
                specialtiesRow.Children.Add(specialtiesIcon);

                Label specialtiesValue = new Label();
                specialtiesValue.SetBinding(Label.TextProperty, new Binding("SelectedAreasText"));
                specialtiesValue.FontAttributes = FontAttributes.None;
                specialtiesValue.FontSize = (double)FindStaticResource("mediumFont");
                specialtiesValue.HorizontalOptions = LayoutOptions.Start;
                specialtiesValue.VerticalOptions = LayoutOptions.Center;
                DataTrigger specialtiesTrigger = new DataTrigger(typeof(Label));
                specialtiesTrigger.Binding = new Binding("AreasSelected");
                specialtiesTrigger.Value = "False";
                specialtiesTrigger.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Italic });
                specialtiesValue.Triggers.Add(specialtiesTrigger);
                specialtiesRow.Children.Add(specialtiesValue);
                dataContainer.Children.Add(specialtiesRow);

                grid.Children.Add(dataContainer);

                // The loading panel goes in row 3 after the data container, so it is drawn on top
                // of it in the same cell. Its IsVisible and the indicator's IsRunning both follow
                // IsLoading.
                StackLayout loadingContainer = new StackLayout();
                loadingContainer.SetValue(Grid.RowProperty, 3);
                loadingContainer.HorizontalOptions = LayoutOptions.CenterAndExpand;
                loadingContainer.VerticalOptions = LayoutOptions.CenterAndExpand;
                loadingContainer.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsLoading"));

                ActivityIndicator loadingIndicator = new ActivityIndicator();
                loadingIndicator.SetBinding(ActivityIndicator.IsRunningProperty, new Binding("IsLoading"));
                loadingContainer.Children.Add(loadingIndicator);

                Label loadingLabel = new Label();
                loadingLabel.Text = "Loading Specialties";
                loadingLabel.Style = (Style)FindStaticResource("profileItemSubTitle");
                loadingContainer.Children.Add(loadingLabel);

                grid.Children.Add(loadingContainer);

                scrollView.Content = grid;
                return scrollView;
            }

            /// <summary>
            /// Returns the first match among parentValues, then tries the application resources,
            /// and throws KeyNotFoundException if both miss. Because parentValues holds this
            /// dictionary, its merged themes are searched before the application. For example, a
            /// key defined in both ProfileCreationTheme and the application resources resolves to
            /// the theme's value.
            /// </summary>
            private object FindStaticResource(string key)
            {
                foreach (object parent in parentValues)
                {
                    ResourceDictionary resources = parent as ResourceDictionary;
                    if (resources != null && resources.TryGetValue(key, out object value))
                        return value;
                }

                if (Application.Current != null && Application.Current.Resources != null
                    && Application.Current.Resources.TryGetValue(key, out object applicationValue))
                    return applicationValue;

                throw new KeyNotFoundException("StaticResource not found for key " + key);
            }
        }

        private sealed partial class PreferredLocationTemplateLoader
        {
            /// <summary>
            /// Set to { this }. An entry may be a dictionary or a visual element; for a visual
            /// element, its Resources are searched.
            /// </summary>
            internal object[] parentValues;
            internal ProfileCreationTemplates root;

            /// <summary>
            /// Builds the location page: three choice rows made by AddLocationChoice in row 3,
            /// which share that cell with a loading panel driven by IsLoading.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var scrollView = new ExtendedScrollView
                {
                    Style = (Style)FindResource("profileItemScrollView")
                };

                var grid = new Grid
                {
                    Style = (Style)FindResource("profileItemGridStyle")
                };

                var wizardIcon = new IconLabel
                {
                    Text = "md-account-circle",
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    Style = (Style)FindResource("profileWizardIconStyle")
                };
                Grid.SetRow(wizardIcon, 0);
                grid.Children.Add(wizardIcon);

                var titleLabel = new Label
                {
                    Text = "Where would you like to work?",
                    Style = (Style)FindResource("profileItemTitle")
                };
                Grid.SetRow(titleLabel, 1);
                grid.Children.Add(titleLabel);

                var subTitleLabel = new Label
                {
                    Text = "Select where you would like to work...",
                    Style = (Style)FindResource("profileItemSubTitle")
                };
                Grid.SetRow(subTitleLabel, 2);
                grid.Children.Add(subTitleLabel);

                var dataContainer = new StackLayout
                {
                    Style = (Style)FindResource("profileItemDataContainer")
                };
                Grid.SetRow(dataContainer, 3);
                dataContainer.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("IsLoading", converter: (IValueConverter)FindResource("booleanInverseConverter")));

                // Each call appends a field label and then a tappable row to dataContainer, so the
                // order of the calls is the order on screen. The preference path is nested, so the
                // shown text is the Text of the object held in the preference property.
                AddLocationChoice(dataContainer, "First Choice", "OpenFirstLocationModalCommand",
                    "DefaultFirstLocationText", "FirstLocationPreference.Text", "FirstLocationSelected");
                AddLocationChoice(dataContainer, "Second Choice", "OpenSecondLocationModalCommand",
                    "DefaultSecondLocationText", "SecondLocationPreference.Text", "SecondLocationSelected");
                AddLocationChoice(dataContainer, "Third Choice", "OpenThirdLocationModalCommand",
                    "DefaultThirdLocationText", "ThirdLocationPreference.Text", "ThirdLocationSelected");

                grid.Children.Add(dataContainer);

                var loadingContainer = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                Grid.SetRow(loadingContainer, 3);
                loadingContainer.SetBinding(VisualElement.IsVisibleProperty, "IsLoading");

                var activityIndicator = new ActivityIndicator();
                activityIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsLoading");
                loadingContainer.Children.Add(activityIndicator);

                loadingContainer.Children.Add(new Label
                {
                    Text = "Loading Locations",
                    Style = (Style)FindResource("profileItemSubTitle")
                });

                grid.Children.Add(loadingContainer);

                scrollView.Content = grid;
                return scrollView;
            }

            /// <summary>
            /// Adds one labelled choice row holding an add icon and two labels. The default label
            /// is shown through the inverse converter on selectedPath, and the preference label is
            /// shown directly by selectedPath. For example, for the second choice the row shows
            /// DefaultSecondLocationText in italics until SecondLocationSelected is true, and then
            /// shows SecondLocationPreference.Text in normal weight.
            /// </summary>
            private void AddLocationChoice(StackLayout container, string title, string commandPath,
                string defaultTextPath, string preferenceTextPath, string selectedPath)
            {
                container.Children.Add(new Label
                {
                    Text = title,
                    Style = (Style)FindResource("profileItemFieldLabel")
                });

                var row = new StackLayout
                {
                    Style = (Style)FindResource("profileItemDataContainerRow")
                };

                var tapGesture = new TapGestureRecognizer();
                // The command is bound by the commandPath string as a plain path, and a tap sends
                // no parameter.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, commandPath);
                row.GestureRecognizers.Add(tapGesture);

                row.Children.Add(new IconLabel
                {
                    Text = "md-add-circle",
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center,
                    Style = (Style)FindResource("iconLabelStyle"),
                    TextColor = (Color)FindResource("SecondaryColor")
                });

                var defaultLabel = new Label
                {
                    FontAttributes = FontAttributes.Italic,
                    FontSize = (double)FindResource("mediumFont"),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Center
                };
                defaultLabel.SetBinding(Label.TextProperty, defaultTextPath);
                defaultLabel.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding(selectedPath, converter: (IValueConverter)FindResource("booleanInverseConverter")));
                row.Children.Add(defaultLabel);

                var preferenceLabel = new Label
                {
                    FontAttributes = FontAttributes.None,
                    FontSize = (double)FindResource("mediumFont"),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Center
                };
                preferenceLabel.SetBinding(Label.TextProperty, preferenceTextPath);
                preferenceLabel.SetBinding(VisualElement.IsVisibleProperty, selectedPath);
                row.Children.Add(preferenceLabel);

                container.Children.Add(row);
            }

            /// <summary>
            /// Treats each parent as a ResourceDictionary or, failing that, uses a VisualElement's
            /// Resources, then tries the application resources. It throws KeyNotFoundException when
            /// all of them miss.
            /// </summary>
            private object FindResource(string key)
            {
                foreach (object parent in parentValues)
                {
                    ResourceDictionary resources = parent as ResourceDictionary ?? (parent as VisualElement)?.Resources;
                    if (resources != null && resources.TryGetValue(key, out object value))
                        return value;
                }

                if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out object appValue))
                    return appValue;

                throw new KeyNotFoundException($"StaticResource not found for key {key}");
            }
        }

        /// <summary>
        /// This loader is created with only root set, so parentValues stays null and its lookups
        /// fall back to root and then the application.
        /// </summary>
        private sealed class PreferredShiftTemplateLoader
        {
            internal object[] parentValues;
            internal ProfileCreationTemplates root;

            /// <summary>
            /// Builds the shift page with the same structure as the type-of-work page: the header
            /// rows, then a RepeaterView over ListItems using the checkbox item template and
            /// ItemTappedCommand.
            /// </summary>
            internal object LoadDataTemplate()
            {
                // This local named root hides the field of the same name only inside this method.
                // FindResource still reads the field.
                ExtendedScrollView root = new ExtendedScrollView();
                root.Style = (Style) FindResource("profileItemScrollView");

                Grid grid = new Grid();
                grid.Style = (Style) FindResource("profileItemGridStyle");

                IconLabel icon = new IconLabel();

                icon.SetValue (Grid.RowProperty, 0);

                // SetValue on a bindable property stores the same value the matching property
                // setter would. The icon's text is set through Label.TextProperty.
                icon.SetValue (Label.TextProperty, "md-account-circle");

                icon.SetValue (View.HorizontalOptionsProperty, LayoutOptions.Center);

                icon.SetValue (View.VerticalOptionsProperty, LayoutOptions.Center);

                icon.Style = (Style) FindResource("profileWizardIconStyle");

                grid.Children.Add (icon);

                Label title = new Label();

                title.SetValue (Grid.RowProperty, 1);

                title.SetValue (Label.TextProperty, "What are your preferred shifts?");

                title.Style = (Style) FindResource("profileItemTitle");

                grid.Children.Add (title);

                Label subTitle = new Label();

                subTitle.SetValue (Grid.RowProperty, 2);

                subTitle.SetValue (Label.TextProperty, "Enter your preferred shifts...");

                subTitle.Style = (Style) FindResource("profileItemSubTitle");

                grid.Children.Add (subTitle);

                RepeaterView repeater = new RepeaterView();

                repeater.SetValue (Grid.RowProperty, 3);

                repeater.SetValue (View.MarginProperty, new Thickness(15.0, 0.0));
                // A Binding with only Path set binds the same way as passing the path string.
                repeater.SetBinding (RepeaterView.ItemsSourceProperty, new Binding() {Path = "ListItems"});

                repeater.ItemTemplate = (DataTemplate) FindResource("checkboxListItemTemplate");

                repeater.SetBinding (RepeaterView.SelectedItemCommandProperty, new Binding() {Path = "ItemTappedCommand"});

                grid.Children.Add (repeater);
                root.Content = grid;

                return root;
            }

            /// <summary>
            /// Looks in parentValues when it is set, then in root together with its merged
            /// dictionaries, then in the application resources. It returns null instead of throwing
            /// when nothing matches. This page casts only to reference types, so a missing key
            /// leaves that style or template null.
            /// </summary>
            private object FindResource(string key)
            {
                object value;

                if (parentValues != null)
                {
                    foreach (object parent in parentValues)
                    {
                        ResourceDictionary resources = parent as ResourceDictionary ?? (parent as VisualElement)?.Resources;
                        if (resources != null && resources.TryGetValue(key, out value))
                        {
                            return value;
                        }
                    }
                }

                if (root != null && root.TryGetValue(key, out value))
                {
                    return value;
                }

                if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                {
                    return value;
                }

                return null;
            }
        }

        private sealed partial class NextTemplateLoader
        {
            internal object[] parentValues;
            internal ProfileCreationTemplates root;
        }

        private sealed partial class PreferredStartDateTemplateLoader {
            /// <summary>
            /// Set to { this }, so lookups start from this dictionary and its merged themes.
            /// </summary>
            internal object[] parentValues;
            internal ProfileCreationTemplates root;

            
            /// <summary>
            /// Builds the start-date page: a radio-style choice between two options, then a date
            /// entry area whose visibility follows ShowDateEntry. Unlike the specialties and
            /// location pages, it has no loading panel, and its data container has no visibility
            /// binding.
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
                
                // Both rows send ItemTappedCommand with their own option object as the parameter.
                // The first row passes centerTextAlignment as true, so its LayoutOptions.Fill
                // argument is never applied; the second sets the label's VerticalOptions to
                // Center.
                dataContainer.Children.Add(CreateOptionRow("StartImmediatelyOption", LayoutOptions.Fill, true));
                dataContainer.Children.Add(CreateOptionRow("StartInFutureOption", LayoutOptions.Center, false));
                
                var dateEntryContainer = new StackLayout();
                dateEntryContainer.Margin = new Thickness(0d);
                dateEntryContainer.Padding = new Thickness(0d);
                dateEntryContainer.Spacing = 5d;
                dateEntryContainer.HorizontalOptions = LayoutOptions.FillAndExpand;
                dateEntryContainer.VerticalOptions = LayoutOptions.FillAndExpand;
                // The date entry area is shown only while ShowDateEntry is true in the binding
                // context.
                dateEntryContainer.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowDateEntry"));
                
                var dateLabel = new Label();
                dateLabel.Text = "Select your start date";
                dateLabel.Style = (Style)FindResource("profileItemFieldLabel");
                dateLabel.FontSize = (double)FindResource("mediumFont");
                dateLabel.VerticalOptions = LayoutOptions.Start;
                dateEntryContainer.Children.Add(dateLabel);
                
                var datePicker = new DatePicker();
                // DatePicker's Date property binds two-way by default, so a picked date is written
                // back to CustomStartDate. The MinimumDate binding keeps earlier dates out of the
                // picker.
                datePicker.SetBinding(DatePicker.DateProperty, new Binding("CustomStartDate"));
                // Custom format: full month name, day without a leading zero, a comma, then a
                // four-digit year.
                datePicker.Format = "MMMM d, yyyy";
                datePicker.VerticalOptions = LayoutOptions.Start;
                datePicker.Style = (Style)FindResource("profileItemFieldEntry");
                datePicker.SetBinding(DatePicker.MinimumDateProperty, new Binding("MinimumDate"));
                dateEntryContainer.Children.Add(datePicker);
                
                dataContainer.Children.Add(dateEntryContainer);
                grid.Children.Add(dataContainer);
                
                scrollView.Content = grid;
                return scrollView;
            }
            
            /// <summary>
            /// Builds one radio-style row for the option at optionPath. The checked icon is bound
            /// to optionPath.Selected and the unchecked icon to its inverse, so the pair acts as
            /// one radio button, and the label shows optionPath.Text. For example, for
            /// StartImmediatelyOption the checked icon binds StartImmediatelyOption.Selected and
            /// the label binds StartImmediatelyOption.Text.
            /// </summary>
            private StackLayout CreateOptionRow(string optionPath, LayoutOptions textVerticalOptions, bool centerTextAlignment) {
                var row = new StackLayout();
                row.Style = (Style)FindResource("profileItemDataContainerRow");
                
                var tapGesture = new TapGestureRecognizer();
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ItemTappedCommand"));
                // The parameter is the option object itself. Both rows share one command, so the
                // parameter is what tells the command which row was tapped.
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
                uncheckedIcon.SetBinding(VisualElement.IsVisibleProperty, new Binding(optionPath + ".Selected", converter: (IValueConverter)FindResource("booleanInverseConverter")));
                row.Children.Add(uncheckedIcon);
                
                var optionLabel = new Label();
                optionLabel.SetBinding(Label.TextProperty, new Binding(optionPath + ".Text"));
                optionLabel.FontSize = (double)FindResource("mediumFont");
                // When centering, only VerticalTextAlignment is set and textVerticalOptions is
                // ignored. Otherwise the label keeps its default text alignment and takes the
                // given layout option.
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
            /// Checks each parent first as a dictionary and then as a VisualElement's Resources,
            /// then tries the application resources, and returns null on a miss. A null result for
            /// mediumFont or SecondaryColor makes the value-type unboxing casts throw
            /// NullReferenceException, so both keys must resolve.
            /// </summary>
            private object FindResource(string key) {
                if (parentValues != null) {
                    foreach (var parent in parentValues) {
                        var dictionary = parent as ResourceDictionary;
                        object value;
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
