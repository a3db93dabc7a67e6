/*
 * Gives an ExtendedPicker's native field the same optional border as ExtendedEntryRenderer, plus
 * an optional image layer. On first attach the default background is cleared. The border shape and
 * the image resolved from PickerImage are then combined by DrawableHelpers into one layered
 * background. Later BorderColor changes recolour the stored border drawable in place.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Favorite.Droid.Helpers;
using Favorite.Platform.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Platform.Android.AppCompat;

namespace Favorite.Droid.Renderers
{
    public class ExtendedPickerRenderer : Xamarin.Forms.Platform.Android.AppCompat.PickerRenderer
    {
        /// <summary>
        /// Null unless a border was built; read by OnElementPropertyChanged.
        /// </summary>
        ShapeDrawable borderDrawable = null;

        public ExtendedPickerRenderer(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<Picker> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement != null && e.OldElement == null)
            {
                if (e.NewElement is ExtendedPicker element)
                {
                    var editText = Control;

                    if (editText != null)
                    {
                        // Cleared before layering; if no layer is built, the field stays
                        // transparent.
                        editText.SetBackgroundColor(Android.Graphics.Color.Transparent);

                        List<Drawable> drawables = new List<Drawable>();

                        if (element.DisplayBorder)
                        {
                            var borderShape = DrawableHelpers.GetBorderShape(element.BorderColor.ToAndroid(), element.BorderWidth, element.BorderCornerRadius);

                            if (borderShape != null)
                            {
                                borderDrawable = borderShape;

                                drawables.Add(borderDrawable);
                            }
                        }

                        // A blank PickerImage, or one that DrawableHelpers cannot resolve, adds no
                        // layer.
                        if (!string.IsNullOrWhiteSpace(element.PickerImage))
                        {
                            var imgDrawable = DrawableHelpers.GetDrawableForImage(Context, Resources, element.PickerImage);

                            if (imgDrawable != null)
                            {
                                // Added after the border, so it comes second in the array passed
                                // to CreateBackgroundLayer.
                                drawables.Add(imgDrawable);
                            }
                        }

                        // The background is replaced only when at least one layer exists.
                        if (drawables.Count > 0)
                        {
                            var backgroundLayer = DrawableHelpers.CreateBackgroundLayer(drawables.ToArray(), element.BorderWidth / 2);

                            if (backgroundLayer != null)
                            {
                                editText.Background = backgroundLayer;
                            }
                        }
                    }
                }
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (!(sender is ExtendedPicker element) || Control is null)
            {
                return;
            }

            // Only BorderColor is handled; width, radius and image changes after attach are not
            // applied.
            if (e.PropertyName.Equals("BorderColor") && element.DisplayBorder && this.borderDrawable != null)
            {
                this.borderDrawable.Paint.Color = element.BorderColor.ToAndroid();
            }
        }
    }
}
