/*
 * A label with a bindable integer LineCount that defaults to 1. The class only stores the value
 * and does not itself limit the text.
 */
using System.Linq.Expressions;
using Xamarin.Forms;

namespace Favorite.Platform.Controls
{
    public class MultiLineLabel : Label
    {
        public static readonly BindableProperty LineCountProperty = BindableProperty.Create(
            nameof(LineCount),
            typeof(int),
            typeof(MultiLineLabel),
            1);

        public int LineCount
        {
            get { return (int)GetValue(LineCountProperty); }
            set { SetValue(LineCountProperty, value); }
        }
    }
}
