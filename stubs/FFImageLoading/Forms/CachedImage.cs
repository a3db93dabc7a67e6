// Stand-in for FFImageLoading's CachedImage (FFImageLoading.Forms) with TaskParameter (FFImageLoading.Work),
// ITransformation and ErrorEventArgs (FFImageLoading.Args), written from the app's calls: ExtendedCachedImage
// subclasses it, overrides SetupOnBeforeImageLoading and handles Error; styles set RetryCount, RetryDelay,
// DownsampleToViewSize, LoadingPlaceholder and ErrorPlaceholder; XAML and code add CircleTransformation to
// Transformations. A Xamarin.Forms Image that loads its Source whenever it changes: addresses through the
// platform's network (Device.PlatformServices.GetStreamAsync, kept in ImageService until invalidated),
// streams through their factory, files from disk; a failed load, after RetryCount retries, raises Error.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using FFImageLoading.Args;
using FFImageLoading.Work;
using Xamarin.Forms;
using ErrorEventArgs = FFImageLoading.Args.ErrorEventArgs;

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
        public static readonly BindableProperty RetryCountProperty =
            BindableProperty.Create(nameof(RetryCount), typeof(int), typeof(CachedImage), 3);

        public static readonly BindableProperty RetryDelayProperty =
            BindableProperty.Create(nameof(RetryDelay), typeof(int), typeof(CachedImage), 250);

        public static readonly BindableProperty DownsampleToViewSizeProperty =
            BindableProperty.Create(nameof(DownsampleToViewSize), typeof(bool), typeof(CachedImage), false);

        public static readonly BindableProperty LoadingPlaceholderProperty =
            BindableProperty.Create(nameof(LoadingPlaceholder), typeof(ImageSource), typeof(CachedImage), null);

        public static readonly BindableProperty ErrorPlaceholderProperty =
            BindableProperty.Create(nameof(ErrorPlaceholder), typeof(ImageSource), typeof(CachedImage), null);

        int loadVersion;

        /// <summary>Times a failed load is tried again before Error is raised.</summary>
        public int RetryCount
        {
            get => (int)GetValue(RetryCountProperty);
            set => SetValue(RetryCountProperty, value);
        }

        /// <summary>Milliseconds between tries.</summary>
        public int RetryDelay
        {
            get => (int)GetValue(RetryDelayProperty);
            set => SetValue(RetryDelayProperty, value);
        }

        public bool DownsampleToViewSize
        {
            get => (bool)GetValue(DownsampleToViewSizeProperty);
            set => SetValue(DownsampleToViewSizeProperty, value);
        }

        [TypeConverter(typeof(ImageSourceConverter))]
        public ImageSource LoadingPlaceholder
        {
            get => (ImageSource)GetValue(LoadingPlaceholderProperty);
            set => SetValue(LoadingPlaceholderProperty, value);
        }

        [TypeConverter(typeof(ImageSourceConverter))]
        public ImageSource ErrorPlaceholder
        {
            get => (ImageSource)GetValue(ErrorPlaceholderProperty);
            set => SetValue(ErrorPlaceholderProperty, value);
        }

        /// <summary>Transformations applied to the loaded image when it is drawn.</summary>
        public List<ITransformation> Transformations { get; } = new List<ITransformation>();

        /// <summary>Raised when a load fails after its retries.</summary>
        public event EventHandler<ErrorEventArgs> Error;

        /// <summary>Called before every load, with the load about to run.</summary>
        protected virtual void SetupOnBeforeImageLoading(TaskParameter imageLoader)
        {
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == SourceProperty.PropertyName)
                LoadSource();
        }

        void LoadSource()
        {
            int version = ++loadVersion;
            var source = Source;
            if (source == null)
                return;

            var task = new TaskParameter(source, Transformations);
            SetupOnBeforeImageLoading(task);
            // Setup that changed Source has started the load of the new source already.
            if (version != loadVersion)
                return;
            _ = RunAsync(task, version);
        }

        async Task RunAsync(TaskParameter task, int version)
        {
            int tries = Math.Max(0, RetryCount) + 1;
            for (int i = 0; ; i++)
            {
                try
                {
                    await LoadAsync(task.Source, CancellationToken.None);
                    return;
                }
                catch (Exception ex)
                {
                    if (version != loadVersion)
                        return;
                    if (i + 1 >= tries)
                    {
                        Error?.Invoke(this, new ErrorEventArgs(task, ex));
                        return;
                    }
                }
                await Task.Delay(Math.Max(0, RetryDelay));
                if (version != loadVersion)
                    return;
            }
        }

        static async Task<byte[]> LoadAsync(ImageSource source, CancellationToken token)
        {
            switch (source)
            {
                case UriImageSource uriSource:
                    if (ImageService.Instance.TryGet(uriSource.Uri, out var cached))
                        return cached;
                    var platform = Device.PlatformServices
                        ?? throw new InvalidOperationException("No platform to download " + uriSource.Uri);
                    using (var stream = await platform.GetStreamAsync(uriSource.Uri, token))
                    {
                        if (stream == null)
                            throw new IOException("Nothing downloaded from " + uriSource.Uri);
                        var data = await ReadAllAsync(stream, token);
                        if (data.Length == 0)
                            throw new IOException("Empty image from " + uriSource.Uri);
                        ImageService.Instance.Add(uriSource.Uri, data);
                        return data;
                    }
                case StreamImageSource streamSource:
                    using (var stream = await streamSource.Stream(token))
                    {
                        if (stream == null)
                            throw new IOException("The image stream is empty");
                        return await ReadAllAsync(stream, token);
                    }
                case FileImageSource fileSource:
                    var path = File.Exists(fileSource.File) ? fileSource.File : Path.Combine(AppContext.BaseDirectory, fileSource.File);
                    return await File.ReadAllBytesAsync(path, token);
                default:
                    throw new NotSupportedException("Unknown image source " + source.GetType().Name);
            }
        }

        static async Task<byte[]> ReadAllAsync(Stream stream, CancellationToken token)
        {
            using (var memory = new MemoryStream())
            {
                await stream.CopyToAsync(memory, token);
                return memory.ToArray();
            }
        }
    }
}

namespace FFImageLoading.Work
{
    /// <summary>One image load: the source and the transformations to apply.</summary>
    public class TaskParameter
    {
        internal TaskParameter(ImageSource source, IList<ITransformation> transformations)
        {
            Source = source;
            Transformations = transformations;
        }

        public ImageSource Source { get; }
        public IList<ITransformation> Transformations { get; }
    }

    /// <summary>A change made to a loaded image when it is drawn (e.g. a circle crop).</summary>
    public interface ITransformation
    {
    }
}

namespace FFImageLoading.Args
{
    /// <summary>Why an image load failed.</summary>
    public class ErrorEventArgs : EventArgs
    {
        public ErrorEventArgs(TaskParameter task, Exception exception)
        {
            Task = task;
            Exception = exception;
        }

        public TaskParameter Task { get; }
        public Exception Exception { get; }
    }
}
