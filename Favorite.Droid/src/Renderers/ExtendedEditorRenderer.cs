/*
 * Extends the Android editor for ExtendedEditor. On first attach it applies an optional
 * transparent background, the initial, minimum and maximum line counts, and the placeholder hint;
 * later it keeps the hint text and colour in sync. On each text change it compares the native line
 * count with _currentLines. It asks the element to RedrawEditor when the count changes within
 * MaxLineCount, and resets to InitialLineCount when an unfocused editor is blank. Focus changes
 * switch the activity window between resizing and panning for the soft keyboard.
 */
using System;
using System.ComponentModel;
using Android.App;
using Android.Content;
using Android.Text;
using Android.Views;
using Android.Widget;
using Favorite.Platform.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using SoftInput = Android.Views.SoftInput;

namespace Favorite.Droid.Renderers
{
    public class ExtendedEditorRenderer : EditorRenderer
    {
        /// <summary>
        /// Last line count seen; a redraw is requested only when the native count differs from it.
        /// </summary>
        private int _currentLines;

        public ExtendedEditorRenderer(Context context) : base(context) { }

        protected override void Dispose(bool disposing)
        {
            if (disposing && Element != null)
                Element.TextChanged -= OnTextChanged;

            base.Dispose(disposing);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
        {
            base.OnElementChanged(e);

            // The old element is unhooked even when no native control exists.
            if (e.OldElement != null)
                e.OldElement.TextChanged -= OnTextChanged;

            var editText = Control;
            if (editText == null)
                return;

            // FocusChange is removed only when the element goes away entirely.
            if (e.NewElement == null && e.OldElement != null)
                editText.FocusChange -= OnFocusChanged;

            if (e.NewElement != null && e.OldElement == null)
            {
                // A plain Editor gets none of the extensions and no TextChanged subscription.
                if (!(e.NewElement is ExtendedEditor element))
                    return;

                if (element.HideEditorUnderline)
                    editText.SetBackgroundColor(Xamarin.Forms.Color.Transparent.ToAndroid());

                // Seeds the tracker so that text which keeps the initial line count triggers no
                // redraw.
                _currentLines = element.InitialLineCount;

                // SetLines together with SetMinLines fixes the starting height, while SetMaxLines
                // caps how far it can grow.
                editText.SetLines(element.InitialLineCount);
                editText.SetMinLines(element.InitialLineCount);
                editText.SetMaxLines(element.MaxLineCount);

                editText.Hint = element.PlaceholderText;
                editText.SetHintTextColor(element.PlaceholderTextColor.ToAndroid());

                editText.FocusChange += OnFocusChanged;
                element.TextChanged += OnTextChanged;
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            var editText = Control;
            if (editText == null)
                return;

            if (!(Element is ExtendedEditor element))
                return;

            if (e.PropertyName.Equals(ExtendedEditor.PlaceholderTextProperty.PropertyName))
                editText.Hint = element.PlaceholderText;

            if (e.PropertyName.Equals(ExtendedEditor.PlaceholderTextColorProperty.PropertyName))
                editText.SetHintTextColor(element.PlaceholderTextColor.ToAndroid());
        }

        private void OnTextChanged(object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            var editText = Control;
            if (editText == null)
                return;

            if (!(sender is ExtendedEditor element))
                return;

            // Blank text in an unfocused editor, such as text cleared from code, returns the
            // editor to its initial height.
            if (!element.IsFocused && String.IsNullOrWhiteSpace(e.NewTextValue))
            {
                ResetEditor();
            }
            else if (editText.LineCount != _currentLines)
            {
                // The count is recorded even above the maximum. With MaxLineCount 4, going from 3
                // to 4 lines redraws, 4 to 5 only records, and 5 back to 4 redraws.
                _currentLines = editText.LineCount;

                if(editText.LineCount <= element.MaxLineCount)
                    element.RedrawEditor();
            }
        }

        private void ResetEditor()
        {
            if (!(Element is ExtendedEditor element))
                return;

            _currentLines = element.InitialLineCount;
            element.RedrawEditor();
        }

        /// <summary>
        /// AdjustResize while focused shrinks the window so the editor stays above the keyboard; a
        /// null event or loss of focus selects AdjustPan.
        /// </summary>
        private void OnFocusChanged(object sender, Android.Views.View.FocusChangeEventArgs e)
        {
            if (e != null && e.HasFocus)
            {
                (Context as Activity).Window.SetSoftInputMode(SoftInput.AdjustResize);
            }
            else
            {
                (Context as Activity).Window.SetSoftInputMode(SoftInput.AdjustPan);
            }
        }
    }
}
