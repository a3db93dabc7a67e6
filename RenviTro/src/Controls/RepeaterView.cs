/*
 * Builds its children directly from ItemsSource. Any change of the source, the template or the
 * separator colour, and every CollectionChanged event of an observable source, clears all children
 * and rebuilds them in Populate. CreateItemView makes each item's view: it picks a template
 * (asking a DataTemplateSelector per item), binds the view to the item and attaches a tap
 * recognizer that runs SelectedItemCommand. Separator BoxViews are added as extra children between
 * views, so Children holds more entries than there are items.
 */
using System.Collections;
using System.Collections.Specialized;
using System.Windows.Input;
using Xamarin.Forms;

namespace RenviTro.Controls
{
	/// <summary>
	/// A vertical list without scrolling or recycling: one view per item of ItemsSource, built from
	/// ItemTemplate (a cell's view, or a view), with a separator line between items. Tapping an
	/// item runs SelectedItemCommand with the item.
	/// </summary>
	public class RepeaterView : StackLayout
	{
		/// <summary>
		/// OnItemsSourceChanged moves the CollectionChanged subscription to the new source and
		/// rebuilds.
		/// </summary>
		public static readonly BindableProperty ItemsSourceProperty =
			BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(RepeaterView), null, propertyChanged: OnItemsSourceChanged);

		/// <summary>
		/// A new template rebuilds every item view.
		/// </summary>
		public static readonly BindableProperty ItemTemplateProperty =
			BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(RepeaterView), null, propertyChanged: (b, o, n) => ((RepeaterView)b).Populate());

		public static readonly BindableProperty SelectedItemCommandProperty =
			BindableProperty.Create(nameof(SelectedItemCommand), typeof(ICommand), typeof(RepeaterView), null);

		/// <summary>
		/// Changing the colour rebuilds everything, because the separators are baked in when the
		/// children are made.
		/// </summary>
		public static readonly BindableProperty SeparatorColorProperty =
			BindableProperty.Create(nameof(SeparatorColor), typeof(Color), typeof(RepeaterView), Color.LightGray, propertyChanged: (b, o, n) => ((RepeaterView)b).Populate());

		public RepeaterView()
		{
			// Zero spacing lets the one-unit separators sit directly between the item views.
			Spacing = 0;
		}

		public IEnumerable ItemsSource
		{
			get { return (IEnumerable)GetValue(ItemsSourceProperty); }
			set { SetValue(ItemsSourceProperty, value); }
		}

		public DataTemplate ItemTemplate
		{
			get { return (DataTemplate)GetValue(ItemTemplateProperty); }
			set { SetValue(ItemTemplateProperty, value); }
		}

		public ICommand SelectedItemCommand
		{
			get { return (ICommand)GetValue(SelectedItemCommandProperty); }
			set { SetValue(SelectedItemCommandProperty, value); }
		}

		/// <summary>
		/// Transparent hides the separators.
		/// </summary>
		public Color SeparatorColor
		{
			get { return (Color)GetValue(SeparatorColorProperty); }
			set { SetValue(SeparatorColorProperty, value); }
		}

		/// <summary>
		/// The old collection is unhooked, so a replaced list no longer rebuilds this view; a plain
		/// IEnumerable is read only when Populate runs, without later updates.
		/// </summary>
		static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var repeater = (RepeaterView)bindable;
			if (oldValue is INotifyCollectionChanged oldCollection)
			{
				oldCollection.CollectionChanged -= repeater.OnCollectionChanged;
			}

			if (newValue is INotifyCollectionChanged newCollection)
			{
				newCollection.CollectionChanged += repeater.OnCollectionChanged;
			}

			repeater.Populate();
		}

		void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Every change kind, even a single add, rebuilds the whole list, so the cost grows
			// with the item count.
			Populate();
		}

		void Populate()
		{
			// Cleared first, so a null source or template leaves the view empty.
			Children.Clear();
			if (ItemsSource == null || ItemTemplate == null)
			{
				return;
			}

			foreach (var item in ItemsSource)
			{
				var view = CreateItemView(item);
				if (view == null)
				{
					// An item whose template makes neither a View nor a ViewCell is skipped, and
					// it gets no separator.
					continue;
				}

				// Children.Count counts the views already added, so separators only go before the
				// second and later views: three items give view, line, view, line, view, five
				// children. Alpha 0, as with Transparent, adds none.
				if (Children.Count > 0 && SeparatorColor.A > 0)
				{
					Children.Add(new BoxView { HeightRequest = 1, Color = SeparatorColor, HorizontalOptions = LayoutOptions.FillAndExpand });
				}

				Children.Add(view);
			}
		}

		View CreateItemView(object item)
		{
			// A selector chooses per item; a null template ends in a null view, which Populate
			// skips.
			var template = ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, this) : ItemTemplate;
			var content = template?.CreateContent();
			// For a ViewCell only its View is kept; the cell itself is discarded.
			var view = content as View ?? (content as ViewCell)?.View;
			if (view == null)
			{
				return null;
			}

			// Setting the item as binding context makes the template's bindings resolve against
			// it.
			view.BindingContext = item;
			var tap = new TapGestureRecognizer();
			// The closure captures the item, and the command is read at tap time, so a command set
			// after Populate still runs.
			tap.Tapped += (sender, e) =>
			{
				if (SelectedItemCommand != null && SelectedItemCommand.CanExecute(item))
				{
					SelectedItemCommand.Execute(item);
				}
			};
			view.GestureRecognizers.Add(tap);
			return view;
		}
	}
}
