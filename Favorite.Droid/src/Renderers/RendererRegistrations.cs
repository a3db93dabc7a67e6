using Favorite.Droid.Renderers;
using Favorite.Platform.Controls;
using Xamarin.Forms;

// The renderers of the shared controls; found by Xamarin.Forms once this assembly is loaded
// (MainActivity calls ExtendedEntryRenderer.Init()).
[assembly: ExportRenderer(typeof(ExtendedEntry), typeof(ExtendedEntryRenderer))]
[assembly: ExportRenderer(typeof(ExtendedDatePicker), typeof(ExtendedDatePickerRenderer))]
[assembly: ExportRenderer(typeof(ExtendedEditor), typeof(ExtendedEditorRenderer))]
[assembly: ExportRenderer(typeof(ExtendedListView), typeof(ExtendedListViewRenderer))]
[assembly: ExportRenderer(typeof(ExtendedPicker), typeof(ExtendedPickerRenderer))]
[assembly: ExportRenderer(typeof(DurationPicker), typeof(DurationPickerRenderer))]
