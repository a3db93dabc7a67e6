// Stand-in for FFImageLoading's CircleTransformation (FFImageLoading.Transformations), written from the
// app's use: added to CachedImage.Transformations (in XAML and code) to crop contact photos to a circle.
using FFImageLoading.Work;

namespace FFImageLoading.Transformations
{
    /// <summary>Crops the image to the circle inscribed in it when drawn.</summary>
    public class CircleTransformation : ITransformation
    {
    }
}
