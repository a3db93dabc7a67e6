// Stands in for Prism's navigation contracts and parameters (Prism.Navigation, Prism.Common), written
// from the app's calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Prism.Common
{
    /// <summary>The page a navigation service navigates from (for a view model: its own page).</summary>
    public interface IPageAware
    {
        Page Page { get; set; }
    }
}

namespace Prism.Navigation
{
    public enum NavigationMode
    {
        Back,
        New
    }

    public interface INavigationService
    {
        Task NavigateAsync(string name);

        Task NavigateAsync(string name, INavigationParameters parameters);

        Task NavigateAsync(string name, INavigationParameters parameters, bool? useModalNavigation, bool animated);

        Task NavigateAsync(Uri uri);

        Task NavigateAsync(Uri uri, INavigationParameters parameters);

        Task NavigateAsync(Uri uri, INavigationParameters parameters, bool? useModalNavigation, bool animated);

        Task GoBackAsync();

        Task GoBackAsync(INavigationParameters parameters);

        Task GoBackToRootAsync();

        Task GoBackToRootAsync(INavigationParameters parameters);
    }

    /// <summary>Called on a page and its view model when navigation leaves it and when it arrives at it.</summary>
    public interface INavigatedAware
    {
        void OnNavigatedFrom(INavigationParameters parameters);

        void OnNavigatedTo(INavigationParameters parameters);
    }

    public interface INavigationAware : INavigatedAware
    {
    }

    /// <summary>Called on a new page and its view model before the page is shown.</summary>
    public interface IInitialize
    {
        void Initialize(INavigationParameters parameters);
    }

    /// <summary>Called on a page and its view model when navigation removes the page.</summary>
    public interface IDestructible
    {
        void Destroy();
    }

    public interface INavigationParameters : IEnumerable<KeyValuePair<string, object>>
    {
        void Add(string key, object value);

        bool ContainsKey(string key);

        /// <summary>The value stored first under <paramref name="key"/>, unchanged; null when there is none.</summary>
        object this[string key] { get; }

        /// <summary>The value under <paramref name="key"/> as <typeparamref name="T"/>; default(T) when there is none.</summary>
        T GetValue<T>(string key);
    }

    /// <summary>Key/value pairs handed from page to page; a key may be added twice (the first one is read).</summary>
    public class NavigationParameters : INavigationParameters
    {
        private readonly List<KeyValuePair<string, object>> _entries = new List<KeyValuePair<string, object>>();

        public NavigationParameters()
        {
        }

        /// <summary>From a URI query such as <c>a=1&amp;b=2</c>; the values stay strings.</summary>
        internal NavigationParameters(string query)
        {
            if (string.IsNullOrEmpty(query))
                return;
            foreach (var pair in query.TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                var index = pair.IndexOf('=');
                var key = index < 0 ? pair : pair.Substring(0, index);
                var value = index < 0 ? string.Empty : pair.Substring(index + 1);
                Add(Uri.UnescapeDataString(key), Uri.UnescapeDataString(value));
            }
        }

        /// <summary>The mode of the navigation these parameters travel with (not an entry).</summary>
        internal NavigationMode? Mode { get; set; }

        /// <summary>For parameters made from a query: the navigation's shared parameters, whose entries follow.</summary>
        internal NavigationParameters FollowedSource { get; set; }

        internal int FollowedCount { get; set; }

        public object this[string key]
        {
            get
            {
                foreach (var entry in _entries)
                {
                    if (string.Equals(entry.Key, key, StringComparison.Ordinal))
                        return entry.Value;
                }
                return null;
            }
        }

        public void Add(string key, object value)
        {
            _entries.Add(new KeyValuePair<string, object>(key, value));
        }

        public bool ContainsKey(string key)
        {
            foreach (var entry in _entries)
            {
                if (string.Equals(entry.Key, key, StringComparison.Ordinal))
                    return true;
            }
            return false;
        }

        public T GetValue<T>(string key)
        {
            foreach (var entry in _entries)
            {
                if (string.Equals(entry.Key, key, StringComparison.Ordinal))
                    return Convert<T>(entry.Value);
            }
            return default;
        }

        private static T Convert<T>(object value)
        {
            if (value == null)
                return default;
            if (value is T typed)
                return typed;

            var target = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (target.IsEnum)
                return (T)(value is string text ? Enum.Parse(target, text) : Enum.ToObject(target, value));
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(target))
                return (T)System.Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
            return (T)value;
        }

        /// <summary>Appends the entries the followed source gained since they were last copied.</summary>
        internal void CatchUp()
        {
            if (FollowedSource == null)
                return;
            var source = FollowedSource._entries;
            for (var i = FollowedCount; i < source.Count; i++)
                _entries.Add(source[i]);
            FollowedCount = source.Count;
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _entries.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public static class NavigationParametersExtensions
    {
        /// <summary>The mode of the navigation that delivered these parameters.</summary>
        public static NavigationMode GetNavigationMode(this INavigationParameters parameters)
        {
            if (parameters is NavigationParameters navigationParameters && navigationParameters.Mode.HasValue)
                return navigationParameters.Mode.Value;
            throw new ArgumentNullException(nameof(parameters), "NavigationMode is not available");
        }
    }

    /// <summary>The page types registered for navigation, by name.</summary>
    public static class PageNavigationRegistry
    {
        private static readonly Dictionary<string, Type> Pages = new Dictionary<string, Type>();

        internal static void Register(string name, Type pageType)
        {
            lock (Pages)
                Pages[name] = pageType;
        }

        /// <summary>The page type registered under <paramref name="name"/>; null when there is none.</summary>
        public static Type GetPageType(string name)
        {
            lock (Pages)
                return Pages.TryGetValue(name, out var type) ? type : null;
        }
    }
}
