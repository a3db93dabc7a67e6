// Stands in for the Android platform: the installed package's identity (package name, version,
// label) as Android reads it from the app's AndroidManifest.xml, written from the app's calls.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content.PM;

namespace Android.StandIn
{
    public sealed class PackageIdentity
    {
        static readonly XNamespace android = "http://schemas.android.com/apk/res/android";

        public string PackageName { get; private set; }
        public string VersionName { get; private set; }
        public long VersionCode { get; private set; }
        public string Label { get; private set; }

        internal ApplicationInfo ApplicationInfo => new ApplicationInfo { PackageName = PackageName, Label = Label };

        internal static PackageIdentity Find()
        {
            foreach (var candidate in new[] { "AndroidManifest.xml", Path.Combine("Properties", "AndroidManifest.xml") })
            {
                var path = Path.Combine(AppContext.BaseDirectory, candidate);
                if (File.Exists(path))
                    return FromManifest(path);
            }
            // No manifest: the entry assembly names the package.
            var entry = Assembly.GetEntryAssembly()?.GetName();
            return new PackageIdentity
            {
                PackageName = (entry?.Name ?? "app").ToLowerInvariant(),
                VersionName = entry?.Version?.ToString(2) ?? "1.0",
                VersionCode = 1,
                Label = entry?.Name ?? "app",
            };
        }

        /// <summary>Reads package, android:versionCode, android:versionName and the application's
        /// android:label ("@string/x" is looked up in Resources/values/*.xml beside the manifest).</summary>
        internal static PackageIdentity FromManifest(string path)
        {
            var manifest = XDocument.Load(path).Root;
            var label = (string)manifest.Element("application")?.Attribute(android + "label");
            // Only the default Resources/values files are searched, so a label from a locale
            // folder such as values-fr is never chosen, as Android would do for that locale. A
            // name that is not found leaves the raw "@string/" text as the label.
            if (label != null && label.StartsWith("@string/"))
                label = LookUpString(Path.GetDirectoryName(Path.GetFullPath(path)), label.Substring(8)) ?? label;
            return new PackageIdentity
            {
                PackageName = (string)manifest.Attribute("package"),
                VersionName = (string)manifest.Attribute(android + "versionName"),
                VersionCode = long.TryParse((string)manifest.Attribute(android + "versionCode"), out var code) ? code : 0,
                Label = label,
            };
        }

        static string LookUpString(string manifestDir, string name)
        {
            foreach (var dir in new[] { manifestDir, Path.GetDirectoryName(manifestDir) })
            {
                var values = dir == null ? null : Path.Combine(dir, "Resources", "values");
                if (values == null || !Directory.Exists(values))
                    continue;
                foreach (var file in Directory.GetFiles(values, "*.xml"))
                {
                    var match = XDocument.Load(file).Root?.Elements("string").FirstOrDefault(e => (string)e.Attribute("name") == name);
                    if (match != null)
                        return match.Value;
                }
            }
            return null;
        }
    }
}
