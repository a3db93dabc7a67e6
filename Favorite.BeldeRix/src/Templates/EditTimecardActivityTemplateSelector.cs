using Favorite.BeldeRix.ViewModels;
using Xamarin.Forms;

namespace Favorite.BeldeRix.Templates
{
    /// <summary>
    /// Picks the row of the timecard editor: the empty placeholder row, which only makes the list
    /// remeasure its cells, or the activity editor.
    /// </summary>
    public class EditTimecardActivityTemplateSelector : DataTemplateSelector
    {
        public DataTemplate Activity { get; set; }

        public DataTemplate Placeholder { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            return item is EditTimecardActivityViewModel activity && activity.IsPlaceholderItem
                ? Placeholder
                : Activity;
        }
    }
}
