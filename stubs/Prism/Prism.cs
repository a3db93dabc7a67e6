// Stands in for Prism (namespaces Prism, Prism.AppModel, Prism.Logging), written from the app's calls.
using System;
using Prism.Ioc;

namespace Prism
{
    /// <summary>Registers the platform's own types before the application's (passed to PrismApplication).</summary>
    public interface IPlatformInitializer
    {
        void RegisterTypes(IContainerRegistry containerRegistry);
    }

    /// <summary>Told by navigation whether its page is the selected tab of a TabbedPage.</summary>
    public interface IActiveAware
    {
        bool IsActive { get; set; }

        event EventHandler IsActiveChanged;
    }
}

namespace Prism.AppModel
{
    // Imported by app files that use nothing from it; this type only makes the namespace exist.
    internal static class NamespaceMarker
    {
    }
}

namespace Prism.Logging
{
    // Imported by app files that use nothing from it; this type only makes the namespace exist.
    internal static class NamespaceMarker
    {
    }
}
