using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Graphics.Drawables.Shapes;

namespace Favorite.Droid.Helpers
{
    /// <summary>
    /// Builds the backgrounds of the bordered entry and picker: a stroked rounded rectangle, an
    /// optional drawable resource, stacked in one layer drawable.
    /// </summary>
    public static class DrawableHelpers
    {
        /// <summary>
        /// A rounded-rectangle outline in the given colour; null when the width leaves nothing to
        /// draw. The colour stays changeable through the returned drawable's Paint.
        /// </summary>
        public static ShapeDrawable GetBorderShape(Color color, int width, int cornerRadius)
        {
            if (width <= 0)
                return null;

            var radii = new float[8];
            for (int i = 0; i < radii.Length; i++)
                radii[i] = cornerRadius;

            var border = new ShapeDrawable(new RoundRectShape(radii, null, null));
            border.Paint.Color = color;
            border.Paint.StrokeWidth = width;
            border.Paint.SetStyle(Paint.Style.Stroke);
            return border;
        }

        /// <summary>
        /// Stacks the layers in order (the first drawn first), each inset on every side; null when
        /// there is nothing to stack.
        /// </summary>
        public static Drawable CreateBackgroundLayer(Drawable[] layers, int inset)
        {
            if (layers == null || layers.Length == 0)
                return null;

            var background = new LayerDrawable(layers);
            for (int i = 0; i < layers.Length; i++)
                background.SetLayerInset(i, inset, inset, inset, inset);
            return background;
        }

        /// <summary>
        /// The app's drawable resource of that name (a file extension is ignored); null when the
        /// app has none.
        /// </summary>
        public static Drawable GetDrawableForImage(Context context, Resources resources, string imageName)
        {
            var name = System.IO.Path.GetFileNameWithoutExtension(imageName);
            int id = resources.GetIdentifier(name, "drawable", context.PackageName);
            return id == 0 ? null : resources.GetDrawable(id);
        }
    }
}
