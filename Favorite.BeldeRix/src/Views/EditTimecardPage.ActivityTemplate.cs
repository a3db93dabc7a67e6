/*
 * Builds in code the data template for one activity row of the timecard editor, as a
 * TransparentViewCell holding a vertical stack of labelled fields. Each control binds to a
 * property of the row's EditTimecardActivityViewModel. The option lists, the remove-float command
 * and the cost-center alert bind instead to the page's BindingContext, with EditPage as the
 * binding source. Field puts a caption and its control side by side, and several fields bind
 * IsVisible to a row flag so they show only while it is set. Styles and colours are looked up in
 * the page's Resources, so those keys must exist when a row is created.
 */
using Favorite.Platform.Controls;
using Favorite.BeldeRix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Favorite.BeldeRix.Views
{
    public partial class EditTimecardPage : ContentPage
    {
        /// <summary>
        /// The activity editor row, bound to an EditTimecardActivityViewModel: the worksite, start
        /// and end, the worked hours, area, meal, cost center, charge with its approval, special
        /// circumstances with overtime and holiday, and priority pay. The option lists and the
        /// float and cost-center commands live on the page's view model, reached through EditPage.
        /// </summary>
        private DataTemplate CreateActivityTemplate()
        {
            // The factory runs for each cell the list creates, so every row gets its own controls,
            // bindings and gesture recognizers.
            return new DataTemplate(() =>
            {
                var cell = new TransparentViewCell();
                // Each cell gets its own name scope, so names inside one row do not clash with
                // those in another row or on the page.
                NameScope.SetNameScope(cell, new NameScope());

                var row = new StackLayout { Spacing = 0, Padding = new Thickness(0, 0, 0, 10) };

                var header = new StackLayout { Orientation = StackOrientation.Horizontal };
                var worksite = new Label { Style = (Style)Resources["LabelStyle"], FontAttributes = FontAttributes.Bold };
                worksite.SetBinding(Label.TextProperty, nameof(EditTimecardActivityViewModel.WorksiteName));
                var openMap = new TapGestureRecognizer();
                // Tapping the worksite name runs the page's OpenMap_Tapped handler; a new
                // recognizer is made for each row.
                openMap.Tapped += OpenMap_Tapped;
                worksite.GestureRecognizers.Add(openMap);
                header.Children.Add(worksite);

                var removeFloat = new Button
                {
                    Text = "Remove Float",
                    HorizontalOptions = LayoutOptions.End,
                    TextColor = (Color)GetResource(Resources, "ColoredText"),
                    BackgroundColor = Color.Transparent
                };
                // Shown only for a float activity.
                removeFloat.SetBinding(IsVisibleProperty, nameof(EditTimecardActivityViewModel.IsFloat));
                // The command lives on the page's view model, not on the row, so the binding goes
                // through EditPage's BindingContext. The row's Order is the command parameter that
                // identifies which activity to remove.
                removeFloat.SetBinding(Button.CommandProperty, new Binding("BindingContext.RemoveFloatCommand", source: EditPage));
                removeFloat.SetBinding(Button.CommandParameterProperty, nameof(EditTimecardActivityViewModel.Order));
                header.Children.Add(removeFloat);
                row.Children.Add(header);

                var start = new TimePicker { Style = (Style)Resources["TimePickerStyle"] };
                start.SetBinding(TimePicker.TimeProperty, nameof(EditTimecardActivityViewModel.StartTime));
                row.Children.Add(Field("Start", start));

                var end = new TimePicker { Style = (Style)Resources["TimePickerStyle"] };
                end.SetBinding(TimePicker.TimeProperty, nameof(EditTimecardActivityViewModel.EndTime));
                row.Children.Add(Field("End", end));

                var hours = new Label { Style = (Style)Resources["LabelStyle"] };
                hours.SetBinding(Label.TextProperty, nameof(EditTimecardActivityViewModel.FormattedHours));
                row.Children.Add(Field("Hours", hours));

                // Options are shown by their Name and the selection is written to the row's Area.
                // A row Area that is not one of the items in AreaOptions shows no selection.
                var area = new Picker { Title = "Area", Style = (Style)Resources["PickerStyle"], ItemDisplayBinding = new Binding("Name") };
                area.SetBinding(Picker.ItemsSourceProperty, new Binding("BindingContext.AreaOptions", source: EditPage));
                area.SetBinding(Picker.SelectedItemProperty, nameof(EditTimecardActivityViewModel.Area));
                row.Children.Add(Field("Area", area));

                var meal = new Picker { Title = "Meal", Style = (Style)Resources["PickerStyle"] };
                meal.SetBinding(Picker.ItemsSourceProperty, new Binding("BindingContext.MealDurationOptions", source: EditPage));
                meal.SetBinding(Picker.SelectedItemProperty, nameof(EditTimecardActivityViewModel.MealDuration));
                var mealField = Field("Meal", meal);
                // Binding IsVisible on the whole line hides the caption along with the picker when
                // ShowMealOptions is false.
                mealField.SetBinding(IsVisibleProperty, nameof(EditTimecardActivityViewModel.ShowMealOptions));
                row.Children.Add(mealField);

                var costCenter = new Picker { Title = "Cost Center", Style = (Style)Resources["PickerStyle"], ItemDisplayBinding = new Binding("DisplayName") };
                costCenter.SetBinding(Picker.ItemsSourceProperty, new Binding("BindingContext.CostCenterOptions", source: EditPage));
                costCenter.SetBinding(Picker.SelectedItemProperty, nameof(EditTimecardActivityViewModel.CostCenter));
                // The picker and the No Cost Centers label bind to the same NoCostCenters flag,
                // the picker through BooleanInverseConverter, so one or the other shows.
                costCenter.SetBinding(IsVisibleProperty, new Binding("BindingContext.NoCostCenters", source: EditPage, converter: (IValueConverter)Resources["BooleanInverseConverter"]));
                var noCostCenters = new Label { Text = "No Cost Centers", Style = (Style)Resources["LabelStyle"], TextColor = (Color)GetResource(Resources, "UneditableText") };
                noCostCenters.SetBinding(IsVisibleProperty, new Binding("BindingContext.NoCostCenters", source: EditPage));
                var alertNoCostCenters = new TapGestureRecognizer();
                alertNoCostCenters.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.NoCostCentersAlertCommand", source: EditPage));
                // Tapping the label runs the page's NoCostCentersAlertCommand.
                noCostCenters.GestureRecognizers.Add(alertNoCostCenters);
                var costCenterField = Field("Cost Center", costCenter);
                // The label goes on the same line after the picker, so it stands in the picker's
                // place when the picker is hidden.
                costCenterField.Children.Add(noCostCenters);
                row.Children.Add(costCenterField);

                var inCharge = new Switch { HorizontalOptions = LayoutOptions.EndAndExpand };
                inCharge.SetBinding(Switch.IsToggledProperty, nameof(EditTimecardActivityViewModel.IsInCharge));
                row.Children.Add(Field("Charge", inCharge));

                var approval = new Entry { Placeholder = "Approval", Style = (Style)Resources["EntryStyle"] };
                approval.SetBinding(Entry.TextProperty, nameof(EditTimecardActivityViewModel.ApprovalName));
                var approvalField = Field("Approval", approval);
                // The approval line shows only while the Charge switch is on, because both bind to
                // IsInCharge.
                approvalField.SetBinding(IsVisibleProperty, nameof(EditTimecardActivityViewModel.IsInCharge));
                row.Children.Add(approvalField);

                var special = new Switch { HorizontalOptions = LayoutOptions.EndAndExpand };
                special.SetBinding(Switch.IsToggledProperty, nameof(EditTimecardActivityViewModel.IsSpecialCircumstances));
                row.Children.Add(Field("Special Circumstances", special));

                var overtime = new DurationPicker { Style = (Style)Resources["DurationPickerStyle"] };
                overtime.SetBinding(TimePicker.TimeProperty, nameof(EditTimecardActivityViewModel.Overtime));
                var overtimeField = Field("Overtime", overtime);
                // Overtime and holiday, below, appear only while Special Circumstances is on,
                // because both bind to IsSpecialCircumstances.
                overtimeField.SetBinding(IsVisibleProperty, nameof(EditTimecardActivityViewModel.IsSpecialCircumstances));
                row.Children.Add(overtimeField);

                var holiday = new DurationPicker { Style = (Style)Resources["DurationPickerStyle"] };
                holiday.SetBinding(TimePicker.TimeProperty, nameof(EditTimecardActivityViewModel.Holiday));
                var holidayField = Field("Holiday", holiday);
                holidayField.SetBinding(IsVisibleProperty, nameof(EditTimecardActivityViewModel.IsSpecialCircumstances));
                row.Children.Add(holidayField);

                var priorityPay = new Switch { HorizontalOptions = LayoutOptions.EndAndExpand };
                priorityPay.SetBinding(Switch.IsToggledProperty, nameof(EditTimecardActivityViewModel.IsPriorityPay));
                var priorityPayField = Field("Priority Pay", priorityPay);
                // Priority Pay shows only when the row's IsPriorityPayEnabled is set.
                priorityPayField.SetBinding(IsVisibleProperty, nameof(EditTimecardActivityViewModel.IsPriorityPayEnabled));
                row.Children.Add(priorityPayField);

                row.Children.Add(new BoxView { Style = (Style)Resources["BoxViewSeparatorStyle"] });

                cell.View = row;
                return cell;
            });
        }

        /// <summary>
        /// One labelled line of the editor: the caption on the left, its control filling the rest.
        /// </summary>
        private StackLayout Field(string caption, View control)
        {
            // Field changes the control it is given. A control already aligned End, such as the
            // switches with EndAndExpand, keeps its options, expand flag included; any other
            // alignment is replaced by FillAndExpand. For example, a TimePicker with the default
            // Fill alignment becomes FillAndExpand and takes the space after the caption.
            control.HorizontalOptions = control.HorizontalOptions.Alignment == LayoutAlignment.End
                ? control.HorizontalOptions
                : LayoutOptions.FillAndExpand;
            // A fixed caption width of 150 lines up the controls of every field in one column.
            var label = new Label { Text = caption, Style = (Style)Resources["LabelStyle"], WidthRequest = 150, HorizontalOptions = LayoutOptions.Start };
            // With Spacing 0 the control starts right where the 150-wide caption ends.
            return new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                Children = { label, control }
            };
        }
    }
}
