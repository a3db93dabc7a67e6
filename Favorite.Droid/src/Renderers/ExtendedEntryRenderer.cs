/*
 * Draws an optional border behind an ExtendedEntry's native text field. On first attach it clears
 * the default background and builds a border shape from colour, width and corner radius through
 * DrawableHelpers. It then installs that shape as a layered background. Later BorderColor changes
 * recolour the same drawable's paint in place. ExtendedDatePickerRenderer derives from this class.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Favorite.Droid.Helpers;
using Favorite.Platform.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Favorite.Droid.Renderers
{
    public class ExtendedEntryRenderer : EntryRenderer
    {
        /// <summary>
        /// Kept so colour changes can recolour the border in place; stays null when no border was
        /// built.
        /// </summary>
        ShapeDrawable borderDrawable = null;

        public static void Init()
        {
        }

        public ExtendedEntryRenderer(Context context) : base(context)
        { }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement != null && e.OldElement == null)
            {
                if (e.NewElement is ExtendedEntry element)
                {
                    var editText = Control;

                    if (editText != null)
                    {
                        // Cleared first; with DisplayBorder off, the field simply stays
                        // transparent.
                        editText.SetBackgroundColor(Android.Graphics.Color.Transparent);

                        // Collects the layers for CreateBackgroundLayer; here only the border can
                        // be added.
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

                        if (drawables.Count > 0)
                        {
                            // Half the border width is passed along with the layers; a width of 4
                            // gives 2.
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

            // Acts only for an ExtendedEntry that still has a native control.
            if (!(sender is ExtendedEntry element) || Control is null)
            {
                return;
            }

            // Matches the property by its literal name. Only an existing drawable is repainted, so
            // turning DisplayBorder on later does not create a border.
            if (e.PropertyName.Equals("BorderColor") && element.DisplayBorder && this.borderDrawable != null)
            {
                this.borderDrawable.Paint.Color = element.BorderColor.ToAndroid();
            }
        }
    }
}
