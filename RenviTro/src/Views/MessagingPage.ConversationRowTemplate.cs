/*
 * Builds the row view for each conversation in the messaging list in code: a grid with a round
 * contact image, name, date, client, an archived marker and a message preview, each bound to the
 * row's binding context. LoadDataTemplate creates and arranges the controls and wraps the grid in
 * a TransparentViewCell. FindResource looks up styles and colors by key, first in the elements
 * held in parentValues and then in the application resources. parentValues has to be assigned
 * before LoadDataTemplate runs, because every style and color lookup iterates over it.
 */
using FFImageLoading.Forms;
using FFImageLoading.Transformations;

using Favorite.Platform;
using Favorite.Platform.Controls;
using Favorite.Platform.Effects;
using RenviTro.Controls;

using Prism.Logging;
using Prism.Navigation;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace RenviTro.Views
{
	public partial class MessagingPage : ContentPage
	{
		private sealed partial class ConversationRowTemplate
		{
			/// <summary>
			/// FindResource searches these in array order, and the first element whose Resources
			/// contain the key supplies the value.
			/// </summary>
			internal object[] parentValues;

			/// <summary>
			/// Each call builds a new control tree, so rows never share controls.
			/// </summary>
			internal object LoadDataTemplate()
			{
				var container = new Grid
				{
					AutomationId = "MessagingPage_MessageGroupViewContainer",
					Padding = new Thickness(10),
					ColumnSpacing = 3,
					RowSpacing = 5
				};
				// Tap and long-press both pass the row item itself (binding ".") as the command
				// parameter, and both commands are resolved from that same item.
				container.SetValue(GestureEffects.RippleOnTapProperty, true);
				container.SetValue(GestureEffects.RippleColorProperty, (Color)FindResource("PrimaryColorLight"));
				container.SetBinding(GestureEffects.TapCommandProperty, new Binding("MessageGroupTappedCommand"));
				container.SetBinding(GestureEffects.TapCommandParameterProperty, new Binding("."));
				container.SetBinding(GestureEffects.LongPressCommandProperty, new Binding("MessageGroupLongPressedCommand"));
				container.SetBinding(GestureEffects.LongPressCommandParameterProperty, new Binding("."));

				// The first two rows size to their content and hold the name and date, then the
				// client and archived marker. The star row takes the remaining height for the
				// message preview.
				container.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
				container.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
				container.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

				// Only Phone and Tablet are given widths for the image column.
				var imageColumnWidth = new OnIdiom<GridLength> { Phone = new GridLength(50), Tablet = new GridLength(70) };
				container.ColumnDefinitions.Add(new ColumnDefinition { Width = imageColumnWidth });
				// The remaining width is split 6:4. For example, a 300-wide tablet row loses 20 to
				// padding, 70 to the image and 6 to the two column gaps, which leaves 204, split
				// into 122.4 and 81.6.
				container.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(6, GridUnitType.Star) });
				container.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(4, GridUnitType.Star) });

				// Attaches the effect instance to the grid that carries the ripple and command
				// properties set above.
				container.Effects.Add(new GestureEffects());

				var contactImage = new ExtendedCachedImage { AutomationId = "MessagingPage_MessageGroupContactImage" };
				// Spanning all three rows keeps the image beside every text line.
				Grid.SetRowSpan(contactImage, 3);
				Grid.SetColumn(contactImage, 0);
				contactImage.SetBinding(CachedImage.SourceProperty, new Binding("ImageUri"));
				contactImage.Style = (Style)FindResource("contactImageStyle");
				contactImage.Margin = new Thickness(0, 0, 10, 0);
				contactImage.Transformations.Add(new CircleTransformation());
				// When the row's IsEnabled binding matches the trigger value, the image is dimmed
				// to half opacity. The opacity returns when the binding no longer matches.
				var disabledTrigger = new DataTrigger(typeof(ExtendedCachedImage))
				{
					Binding = new Binding("IsEnabled"),
					Value = "false"
				};
				disabledTrigger.Setters.Add(new Setter { Property = VisualElement.OpacityProperty, Value = 0.5 });
				contactImage.Triggers.Add(disabledTrigger);
				container.Children.Add(contactImage);

				var contactNameLabel = new MultiLineLabel { AutomationId = "MessagingPage_MessageGroupContactNameLabel" };
				Grid.SetRow(contactNameLabel, 0);
				Grid.SetColumn(contactNameLabel, 1);
				contactNameLabel.SetBinding(Label.TextProperty, new Binding("FullName"));
				contactNameLabel.SetValue(MultiLineLabel.LineCountProperty, 2);
				contactNameLabel.Style = (Style)FindResource("messageTitleStyle");
				contactNameLabel.HorizontalOptions = LayoutOptions.StartAndExpand;
				// A locally set color takes precedence over the style, so the name stays black
				// whatever messageTitleStyle sets.
				contactNameLabel.TextColor = Color.Black;
				container.Children.Add(contactNameLabel);

				var sentDateLabel = new MultiLineLabel { AutomationId = "MessagingPage_MessageGroupSentDateLabel" };
				Grid.SetRow(sentDateLabel, 0);
				Grid.SetColumn(sentDateLabel, 2);
				sentDateLabel.SetBinding(Label.TextProperty, new Binding("DateText"));
				sentDateLabel.SetValue(MultiLineLabel.LineCountProperty, 2);
				sentDateLabel.Style = (Style)FindResource("messageTitleStyle");
				sentDateLabel.HorizontalOptions = LayoutOptions.EndAndExpand;
				container.Children.Add(sentDateLabel);

				var clientNameLabel = new MultiLineLabel { AutomationId = "MessagingPage_MessageGroupClientNameLabel" };
				Grid.SetRow(clientNameLabel, 1);
				Grid.SetColumn(clientNameLabel, 1);
				clientNameLabel.SetBinding(Label.TextProperty, new Binding("Client"));
				clientNameLabel.SetValue(MultiLineLabel.LineCountProperty, 1);
				clientNameLabel.Style = (Style)FindResource("messageSubTitleStyle");
				clientNameLabel.HorizontalOptions = LayoutOptions.StartAndExpand;
				clientNameLabel.VerticalOptions = LayoutOptions.Center;
				// The client line shows only while Contact.HasClient is true.
				clientNameLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Contact.HasClient"));
				container.Children.Add(clientNameLabel);

				var archivedLabel = new MultiLineLabel { AutomationId = "MessagingPage_MessageGroupArchivedLabel" };
				Grid.SetRow(archivedLabel, 1);
				Grid.SetColumn(archivedLabel, 2);
				// The text is fixed. Only its visibility follows the item, through
				// ConversationIsArchived.
				archivedLabel.Text = "ARCHIVED";
				archivedLabel.SetValue(MultiLineLabel.LineCountProperty, 1);
				archivedLabel.Style = (Style)FindResource("messageSubTitleStyle");
				archivedLabel.HorizontalOptions = LayoutOptions.EndAndExpand;
				archivedLabel.VerticalOptions = LayoutOptions.Center;
				archivedLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("ConversationIsArchived"));
				container.Children.Add(archivedLabel);

				var messageTextLabel = new MultiLineLabel { AutomationId = "MessagingPage_MessageGroupTextLabel" };
				Grid.SetRow(messageTextLabel, 2);
				Grid.SetColumn(messageTextLabel, 1);
				// The preview spans both text columns and is limited to three lines.
				Grid.SetColumnSpan(messageTextLabel, 2);
				messageTextLabel.SetBinding(Label.TextProperty, new Binding("Message.MessageText"));
				messageTextLabel.SetValue(MultiLineLabel.LineCountProperty, 3);
				messageTextLabel.Style = (Style)FindResource("messageBodyStyle");
				messageTextLabel.HorizontalOptions = LayoutOptions.StartAndExpand;
				messageTextLabel.VerticalOptions = LayoutOptions.Start;
				container.Children.Add(messageTextLabel);

				// The built grid becomes the cell's content, and the cell is returned as the
				// template result.
				var cell = new TransparentViewCell();
				cell.View = container;
				return cell;
			}

			object FindResource(string key)
			{
				// Elements that are not VisualElements, or that have no resource dictionary, are
				// skipped.
				foreach (var parent in parentValues)
				{
					if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value))
						return value;
				}

				// Application-level resources are used only when no element in parentValues has
				// the key.
				if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out var appValue))
					return appValue;

				// A missing key throws, so the row cannot be created until that resource is
				// defined.
				throw new XamlParseException($"StaticResource not found for key {key}", new XmlLineInfo());
			}
		}
	}
}
