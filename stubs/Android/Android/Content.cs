// Stands in for the Android platform (Android.Content, .PM, .Res of Mono.Android), written from the
// app's calls: Context and its wrapper, Intent with extras and flags, the package manager that
// reads the app's manifest, and resource lookup by name.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.StandIn;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public abstract string PackageName { get; }
        public abstract ApplicationInfo ApplicationInfo { get; }
        public abstract PackageManager PackageManager { get; }
        public abstract Resources Resources { get; }
        public abstract Context ApplicationContext { get; }
        public abstract void StartActivity(Intent intent);
    }

    public class ContextWrapper : Context
    {
        public ContextWrapper(Context baseContext) { BaseContext = baseContext; }

        public Context BaseContext { get; private set; }

        protected virtual void AttachBaseContext(Context baseContext) => BaseContext = baseContext;

        internal void Attach(Context baseContext) => AttachBaseContext(baseContext);

        public override string PackageName => BaseContext.PackageName;
        public override ApplicationInfo ApplicationInfo => BaseContext.ApplicationInfo;
        public override PackageManager PackageManager => BaseContext.PackageManager;
        public override Resources Resources => BaseContext.Resources;
        public override Context ApplicationContext => BaseContext.ApplicationContext;
        public override void StartActivity(Intent intent) => BaseContext.StartActivity(intent);
    }

    /// <summary>The application's own context: package identity from the manifest; starting an
    /// activity from it needs FLAG_ACTIVITY_NEW_TASK, as on Android 9 and later.</summary>
    internal sealed class ContextImpl : Context
    {
        public override string PackageName => AndroidSystem.Package.PackageName;
        public override ApplicationInfo ApplicationInfo => AndroidSystem.Package.ApplicationInfo;
        public override PackageManager PackageManager { get; } = new PackageManager();
        public override Resources Resources { get; } = new Resources();
        public override Context ApplicationContext => AndroidSystem.ApplicationContext;

        public override void StartActivity(Intent intent)
        {
            if ((intent.Flags & ActivityFlags.NewTask) == 0)
                throw new Java.Lang.RuntimeException("Calling startActivity() from outside of an Activity context requires the FLAG_ACTIVITY_NEW_TASK flag.");
            AndroidSystem.Activities.Start(intent, null);
        }
    }

    public class ActivityNotFoundException : Java.Lang.RuntimeException
    {
        public ActivityNotFoundException(string message) : base(message) { }
    }

    [Flags]
    public enum ActivityFlags
    {
        ClearTask = 0x8000,
        ClearTop = 0x4000000,
        NewTask = 0x10000000,
        SingleTop = 0x20000000,
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string CategoryLauncher = "android.intent.category.LAUNCHER";

        Bundle extras = new Bundle();

        public Intent() { }

        public Intent(string action) { Action = action; }

        /// <summary>
        /// The context argument is ignored and the component is kept as the .NET type, where
        /// Android builds a ComponentName from the context's package and the class.
        /// </summary>
        public Intent(Context packageContext, Type type) { Component = type; }

        public Intent(Intent other)
        {
            Action = other.Action;
            Component = other.Component;
            Flags = other.Flags;
            extras = new Bundle(other.extras);
        }

        public string Action { get; set; }

        /// <summary>The activity or service class the intent names.</summary>
        public Type Component { get; set; }

        public ActivityFlags Flags { get; set; }

        /// <summary>
        /// This is always a fresh copy and never null: an intent without extras gives an empty
        /// Bundle here, where Android's getExtras gives null.
        /// </summary>
        public Bundle Extras => new Bundle(extras);

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        public Intent PutExtra(string name, string value)
        {
            extras.PutString(name, value);
            return this;
        }

        public Intent ReplaceExtras(Bundle bundle)
        {
            extras = new Bundle(bundle);
            return this;
        }

        public bool HasExtra(string name) => extras.ContainsKey(name);

        public string GetStringExtra(string name) => extras.GetString(name);
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation
    {
        Unspecified = -1,
        Landscape = 0,
        Portrait = 1,
        Sensor = 4,
    }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenLayout = 0x100,
        UiMode = 0x200,
        ScreenSize = 0x400,
        SmallestScreenSize = 0x800,
    }

    public enum LaunchMode
    {
        Multiple = 0,
        SingleTop = 1,
        SingleTask = 2,
        SingleInstance = 3,
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0,
    }

    [Flags]
    public enum PackageInfoFlags
    {
        Activities = 1,
        MetaData = 128,
    }

    public class ApplicationInfo : Java.Lang.Object
    {
        internal string Label { get; set; }

        public string PackageName { get; internal set; }

        public string LoadLabel(PackageManager pm) => Label;
    }

    public class PackageInfo : Java.Lang.Object
    {
        internal long versionCode;

        public string PackageName { get; internal set; }

        public string VersionName { get; internal set; }

        /// <summary>Added in API 28.</summary>
        public long LongVersionCode
        {
            get
            {
                if ((int)Build.VERSION.SdkInt < 28)
                    throw new Java.Lang.RuntimeException("java.lang.NoSuchMethodError: No virtual method getLongVersionCode()J in class Landroid/content/pm/PackageInfo;");
                return versionCode;
            }
        }
    }

    public class PackageManager : Java.Lang.Object
    {
        /// <summary>
        /// The flags are ignored and only the app's own package is known, so any other name throws
        /// NameNotFoundException, where Android answers for every installed package.
        /// </summary>
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            var package = AndroidSystem.Package;
            if (packageName != package.PackageName)
                throw new NameNotFoundException(packageName);
            return new PackageInfo { PackageName = package.PackageName, VersionName = package.VersionName, versionCode = package.VersionCode };
        }

        public class NameNotFoundException : Java.Lang.Exception
        {
            public NameNotFoundException(string name) : base(name) { }
        }
    }
}

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        /// <summary>The id of a resource from the app's generated Resource class (e.g. type
        /// "drawable" → Resource.Drawable), 0 when there is none.</summary>
        public int GetIdentifier(string name, string defType, string defPackage)
        {
            // defPackage is ignored and name must be the bare entry; Android also takes the
            // qualified "package:type/name" form, which finds nothing here and gives 0.
            var field = ResourceFields(defType).FirstOrDefault(f => f.Name == name);
            return field == null ? 0 : (int)field.GetRawConstantValue();
        }

        public Android.Graphics.Drawables.Drawable GetDrawable(int id)
        {
            var field = ResourceFields("drawable").FirstOrDefault(f => (int)f.GetRawConstantValue() == id);
            if (field == null)
                throw new NotFoundException("Resource ID #0x" + id.ToString("x"));
            // The drawable holds only the id and field name, with no decoded pixels, where Android
            // decodes the resource into a drawable of the resource's own kind.
            return new Android.Graphics.Drawables.BitmapDrawable(id, field.Name);
        }

        static IEnumerable<FieldInfo> ResourceFields(string type)
        {
            string nested = char.ToUpperInvariant(type[0]) + type.Substring(1);
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.IsDynamic)
                    continue;
                Type[] types;
                try { types = assembly.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (var t in types)
                {
                    if (t.IsNested && t.Name == nested && t.DeclaringType.Name == "Resource")
                        foreach (var f in t.GetFields(BindingFlags.Public | BindingFlags.Static))
                            if (f.IsLiteral && f.FieldType == typeof(int))
                                yield return f;
                }
            }
        }

        public class NotFoundException : Java.Lang.RuntimeException
        {
            public NotFoundException(string message) : base(message) { }
        }
    }
}
