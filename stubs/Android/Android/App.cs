// Stands in for the Android platform (Android.App of Mono.Android), written from the app's calls:
// activities with their lifecycle (driven by the stand-in's activity stack on the UI looper), the
// application context, services, and the manifest attributes the app's classes carry.
using System;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.StandIn;
using Android.Views;

namespace Android.App
{
    public enum ActivityState
    {
        Initialized,
        Created,
        Started,
        Resumed,
        Paused,
        Stopped,
        Destroyed,
    }

    public class Activity : ContextWrapper
    {
        /// <summary>Constructible outside the lifecycle (as a plain Java object); the activity
        /// stack attaches the context and drives the lifecycle of the ones it starts.</summary>
        public Activity() : base(null)
        {
            Window = new Window(this);
        }

        public Intent Intent { get; set; }

        public Window Window { get; }

        public ScreenOrientation RequestedOrientation { get; set; } = ScreenOrientation.Unspecified;

        public bool IsFinishing { get; internal set; }

        /// <summary>Where the activity is in its lifecycle (stand-in: read by the device).</summary>
        public ActivityState State { get; internal set; }

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnRestart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnNewIntent(Intent intent) { }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }

        /// <summary>Back, by default, finishes the activity.</summary>
        public virtual void OnBackPressed() => Finish();

        public virtual void Finish()
        {
            IsFinishing = true;
            AndroidSystem.Activities.Finish(this);
        }

        public override void StartActivity(Intent intent) => AndroidSystem.Activities.Start(intent, this);

        public void RunOnUiThread(Action action)
        {
            if (Looper.MainLooper.IsCurrentThread)
                action();
            else
                Looper.MainLooper.Post(action);
        }

        internal void PerformCreate(Bundle state) { State = ActivityState.Created; OnCreate(state); }
        internal void PerformStart() { State = ActivityState.Started; OnStart(); }
        internal void PerformRestart() => OnRestart();
        internal void PerformResume() { State = ActivityState.Resumed; OnResume(); }
        internal void PerformPause() { State = ActivityState.Paused; OnPause(); }
        internal void PerformStop() { State = ActivityState.Stopped; OnStop(); }
        internal void PerformDestroy() { State = ActivityState.Destroyed; OnDestroy(); }
        internal void PerformNewIntent(Intent intent) => OnNewIntent(intent);
    }

    public class Application : ContextWrapper
    {
        public Application() : base(null) { }

        /// <summary>The application context.</summary>
        public static Context Context => AndroidSystem.ApplicationContext;

        public override Context ApplicationContext => this;

        public virtual void OnCreate() { }
    }

    public class Service : ContextWrapper
    {
        public Service() : base(null) { }

        public virtual void OnCreate() { }

        public virtual void OnDestroy() { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public bool Exported { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; } = ScreenOrientation.Unspecified;
        public LaunchMode LaunchMode { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public bool Exported { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { Actions = actions; }

        public string[] Actions { get; }

        public string[] Categories { get; set; }
    }
}
