/*
 * Builds the list cell template for the assignments page as a five-row, two-column grid of labels.
 * Each label binds its text by property name to whatever object becomes the cell's BindingContext.
 * The method keeps no state, so each call returns a new, independent cell.
 */
using Favorite.Platform.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenviTro.Views
{
    /// <summary>AssignmentsPage class.</summary>
	public partial class AssignmentsPage : ContentPage
	{
		#region Templates

		/// <summary>Builds the list cell that shows one assignment.</summary>
		private static ViewCell CreateAssignmentCell()
		{
			// The star column takes whatever width the date column leaves. Each auto row grows to
			// fit its label, so a worksite name that wraps onto two lines makes row 0 taller and
			// pushes the lines below it down.
			var grid = new Grid { Padding = new Thickness(10d) };
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

			// Word wrap keeps a long worksite name inside the star column instead of crowding out
			// the start date beside it.
			var worksiteLabel = new Label
			{
				LineBreakMode = LineBreakMode.WordWrap,
				FontAttributes = FontAttributes.Bold,
				FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
				HorizontalOptions = LayoutOptions.Start,
				VerticalOptions = LayoutOptions.Start
			};
			Grid.SetRow(worksiteLabel, 0);
			Grid.SetColumn(worksiteLabel, 0);
			// String paths are resolved at runtime against the BindingContext, so a misspelled or
			// missing property leaves the label blank rather than raising an error.
			worksiteLabel.SetBinding(Label.TextProperty, "WorksiteName");
			grid.Children.Add(worksiteLabel);

			var startDateLabel = new Label
			{
				FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
				HorizontalOptions = LayoutOptions.End,
				VerticalOptions = LayoutOptions.Start
			};
			// Row 0, column 1 puts the date on the same line as the worksite name, aligned to the
			// right edge.
			Grid.SetRow(startDateLabel, 0);
			Grid.SetColumn(startDateLabel, 1);
			startDateLabel.SetBinding(Label.TextProperty, "StartDateTimeFormatted");
			grid.Children.Add(startDateLabel);

			var cityStateLabel = new Label
			{
				FontAttributes = FontAttributes.Bold,
				FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
			};
			Grid.SetRow(cityStateLabel, 1);
			Grid.SetColumn(cityStateLabel, 0);
			// Rows 1 to 4 span both columns, so these lines use the full cell width, including the
			// area under the date.
			Grid.SetColumnSpan(cityStateLabel, 2);
			cityStateLabel.SetBinding(Label.TextProperty, "CityState");
			grid.Children.Add(cityStateLabel);

			var classesLabel = new Label
			{
				FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
			};
			Grid.SetRow(classesLabel, 2);
			Grid.SetColumn(classesLabel, 0);
			Grid.SetColumnSpan(classesLabel, 2);
			classesLabel.SetBinding(Label.TextProperty, "Classes");
			grid.Children.Add(classesLabel);

			var areasLabel = new Label
			{
				FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
			};
			Grid.SetRow(areasLabel, 3);
			Grid.SetColumn(areasLabel, 0);
			Grid.SetColumnSpan(areasLabel, 2);
			areasLabel.SetBinding(Label.TextProperty, "Areas");
			grid.Children.Add(areasLabel);

			var weeksAndShiftsLabel = new Label
			{
				FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
			};
			Grid.SetRow(weeksAndShiftsLabel, 4);
			Grid.SetColumn(weeksAndShiftsLabel, 0);
			Grid.SetColumnSpan(weeksAndShiftsLabel, 2);
			weeksAndShiftsLabel.SetBinding(Label.TextProperty, "WeeksAndShifts");
			grid.Children.Add(weeksAndShiftsLabel);

			// The grid becomes the cell's only view.
			var cell = new TransparentViewCell();
			cell.View = grid;
			return cell;
		}

		#endregion
	}
}
