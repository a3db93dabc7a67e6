/*
 * Declares the bindable settings of a growing multi-line editor: placeholder text and its colour,
 * whether the underline is hidden, and the starting and largest line counts. It also exposes one
 * method the renderer calls to have the control measured again. The control only stores these
 * values, and each property uses the default one-way binding of Xamarin.Forms.
 */
using Xamarin.Forms;

namespace Favorite.Platform.Controls
{
    /// <summary>
    /// Editor that starts InitialLineCount lines tall and grows with its text up to MaxLineCount
    /// lines; the renderer calls RedrawEditor when the line count changes.
    /// </summary>
    public class ExtendedEditor : Editor
    {
        public static readonly BindableProperty PlaceholderTextProperty =
            BindableProperty.Create(nameof(PlaceholderText), typeof(string), typeof(ExtendedEditor), null);

        public static readonly BindableProperty PlaceholderTextColorProperty =
            BindableProperty.Create(nameof(PlaceholderTextColor), typeof(Color), typeof(ExtendedEditor), Color.Gray);

        public static readonly BindableProperty HideEditorUnderlineProperty =
            BindableProperty.Create(nameof(HideEditorUnderline), typeof(bool), typeof(ExtendedEditor), false);

        /// <summary>
        /// With the defaults of 1 and 4, the editor opens one line tall and stops growing after its
        /// fourth line.
        /// </summary>
        public static readonly BindableProperty InitialLineCountProperty =
            BindableProperty.Create(nameof(InitialLineCount), typeof(int), typeof(ExtendedEditor), 1);

        public static readonly BindableProperty MaxLineCountProperty =
            BindableProperty.Create(nameof(MaxLineCount), typeof(int), typeof(ExtendedEditor), 4);

        public string PlaceholderText
        {
            get { return (string)GetValue(PlaceholderTextProperty); }
            set { SetValue(PlaceholderTextProperty, value); }
        }

        public Color PlaceholderTextColor
        {
            get { return (Color)GetValue(PlaceholderTextColorProperty); }
            set { SetValue(PlaceholderTextColorProperty, value); }
        }

        public bool HideEditorUnderline
        {
            get { return (bool)GetValue(HideEditorUnderlineProperty); }
            set { SetValue(HideEditorUnderlineProperty, value); }
        }

        public int InitialLineCount
        {
            get { return (int)GetValue(InitialLineCountProperty); }
            set { SetValue(InitialLineCountProperty, value); }
        }

        public int MaxLineCount
        {
            get { return (int)GetValue(MaxLineCountProperty); }
            set { SetValue(MaxLineCountProperty, value); }
        }

        /// <summary>
        /// Measures the editor again, so its layout takes the new height.
        /// </summary>
        public void RedrawEditor()
        {
            // InvalidateMeasure is protected on VisualElement, so this public wrapper is how a
            // renderer gets the layout to size the editor again once its line count has changed.
            InvalidateMeasure();
        }
    }
}
