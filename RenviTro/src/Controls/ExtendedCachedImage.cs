using System.Runtime.CompilerServices;
using FFImageLoading;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using FFImageLoading.Work;
using Xamarin.Forms;

namespace RenviTro.Controls
{
    public class ExtendedCachedImage : CachedImage
    {
        bool _isUsingErrorImage;

        /// <summary>
        /// Defaults to true, so the fallback only appears after a binding or setter turns retrying
        /// off.
        /// </summary>
        public static readonly BindableProperty EnableRetryLoadImageProperty =
                        BindableProperty.Create(nameof(EnableRetryLoadImage), typeof(bool), typeof(ExtendedCachedImage), true, BindingMode.OneWay);

        public bool EnableRetryLoadImage
        {
            get { return (bool)GetValue(EnableRetryLoadImageProperty); }
            set { SetValue(EnableRetryLoadImageProperty, value); }
        }

        public ExtendedCachedImage()
        {
            Error += OnImageLoadError;
        }

        /// <summary>
        /// The handler is detached only when the finalizer runs.
        /// </summary>
        ~ExtendedCachedImage()
        {
            Error -= OnImageLoadError;
        }

        protected override void SetupOnBeforeImageLoading(TaskParameter imageLoader)
        {
            // While the fallback is showing, the flag is set; it is cleared when a different
            // source is assigned.
            if (_isUsingErrorImage)
            {
                // The image is the error placeholder, replace the source with the error placeholder again because the source change next
                Source = ErrorPlaceholder;
            }

            base.SetupOnBeforeImageLoading(imageLoader);
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            if (propertyName == SourceProperty.PropertyName && Source != ErrorPlaceholder)
                _isUsingErrorImage = false;

            base.OnPropertyChanged(propertyName);
        }

        void OnImageLoadError(object sender, FFImageLoading.Args.ErrorEventArgs e)
        {
            // Switch the source to error placeholder if image fails to load, retrying is disabled and the placeholder is not already in use
            if (!_isUsingErrorImage && !EnableRetryLoadImage && ErrorPlaceholder != null)
            {
                Source = ErrorPlaceholder;
                // This flag stops the fallback's own load error from reassigning the source again.
                _isUsingErrorImage = true;
            }
        }
    }
}
