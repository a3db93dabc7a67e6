using System;
using Favorite.BeldeRix.ViewModels;
using Xamarin.Forms;

namespace Favorite.BeldeRix.Templates
{
    /// <summary>
    /// Picks a settings row by the setting's value type: a switch for bool, a time picker for
    /// TimeSpan (the extended one when the page supplies it), otherwise the unknown row.
    /// </summary>
    public class ProfileSettingDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate BoolTemplate { get; set; }
        public DataTemplate TimeTemplate { get; set; }
        public DataTemplate ExtendedTimeTemplate { get; set; }
        public DataTemplate UnknownTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            var valueType = (item as ProfileSettingViewModel)?.ValueType;

            if (valueType == typeof(bool))
                return BoolTemplate;

            if (valueType == typeof(TimeSpan))
                return ExtendedTimeTemplate ?? TimeTemplate;

            return UnknownTemplate;
        }
    }
}
