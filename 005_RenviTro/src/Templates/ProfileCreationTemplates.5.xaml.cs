namespace RenviTro.Templates
{
    using Controls;
    using Favorite.Platform.Controls;
    using Plugin.Iconize;
    using global::Xamarin.Forms;


    public partial class ProfileCreationTemplates : ResourceDictionary
    {
        /// <summary>
        /// Builds the preferred-shifts page in code; each LoadDataTemplate call returns a new view
        /// tree, so pages never share controls.
        /// </summary>
        private sealed class PreferredShiftsTemplateLoader
        {
            internal object[] parentValues;
            internal ProfileCreationTemplates root;

            internal object LoadDataTemplate()
            {
                // This local shadows the root field, so FindResource still sees the dictionary
                // while this method builds the view.
                ExtendedScrollView root = new ExtendedScrollView();
                root.Style = (Style) FindResource("profileItemScrollView");

                Grid grid = new Grid();
                grid.Style = (Style) FindResource("profileItemGridStyle");

                IconLabel icon = new IconLabel();

                // Rows 0 to 3 stack icon, title, hint and list in that order.
                icon.SetValue (Grid.RowProperty, 0);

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
                // Bindings use the page's binding context, which must expose ListItems and
                // ItemTappedCommand; without them the list is empty and taps do nothing.
                repeater.SetBinding (RepeaterView.ItemsSourceProperty, new Binding() {Path = "ListItems"});

                repeater.ItemTemplate = (DataTemplate) FindResource("checkboxListItemTemplate");

                repeater.SetBinding (RepeaterView.SelectedItemCommandProperty, new Binding() {Path = "ItemTappedCommand"});

                grid.Children.Add (repeater);
                root.Content = grid;

                return root;
            }

            /// <summary>
            /// Lookup order is nearest parent first, then this dictionary, then application
            /// resources, so a parent can override a shared style by using the same key.
            /// </summary>
            private object FindResource(string key)
            {
                object value;

                if (parentValues != null)
                {
                    foreach (object parent in parentValues)
                    {
                        // A parent may be a dictionary itself or a visual element carrying one;
                        // anything else is skipped.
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

                // A missing key yields null, so the casts above still succeed and leave the style
                // or template unset rather than throwing.
                return null;
            }
        }

        private sealed partial class NextTemplateLoader
        {
            internal object[] parentValues;
            internal ProfileCreationTemplates root;
        }
    }
}
