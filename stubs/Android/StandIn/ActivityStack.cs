// Stands in for the Android platform: the activity manager's task of the app, written from the
// app's calls. Every change runs on the UI looper, in Android's order (the leaving activity pauses,
// the new one is created, started and resumed, then the old one stops; NoHistory ones finish once
// left; ClearTop and SingleTop deliver OnNewIntent to an existing instance).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace Android.StandIn
{
    internal sealed class ActivityStack
    {
        readonly object gate = new object();
        readonly List<Activity> stack = new List<Activity>();

        public IReadOnlyList<Activity> Snapshot()
        {
            lock (gate)
                return stack.ToList();
        }

        /// <summary>Starts the intent's activity; from any thread (posted to the UI looper).</summary>
        public void Start(Intent intent, Activity from)
        {
            var copy = new Intent(intent);
            // On Android, startActivity throws ActivityNotFoundException at the call; here an
            // intent that names no activity fails only later, inside StartNow on the UI looper.
            Looper.MainLooper.Post(() => StartNow(copy));
        }

        public void Finish(Activity activity) => Looper.MainLooper.Post(() => FinishNow(activity));

        public void SendToBack()
        {
            var top = Top();
            if (top != null)
                Stop(top);
        }

        public void BringToFront()
        {
            var top = Top();
            if (top != null)
                Resume(top);
        }

        void StartNow(Intent intent)
        {
            var type = intent.Component ?? throw new ActivityNotFoundException("No activity named in " + intent.Action);
            if (!typeof(Activity).IsAssignableFrom(type))
                throw new ActivityNotFoundException(type.FullName + " is not an activity");
            var info = type.GetCustomAttribute<ActivityAttribute>() ?? new ActivityAttribute();
            bool singleTop = info.LaunchMode == LaunchMode.SingleTop || (intent.Flags & ActivityFlags.SingleTop) != 0;
            bool clearTop = (intent.Flags & ActivityFlags.ClearTop) != 0 || info.LaunchMode == LaunchMode.SingleTask || info.LaunchMode == LaunchMode.SingleInstance;
            var top = Top();

            var existing = Snapshot().LastOrDefault(a => a.GetType() == type);
            if (clearTop && existing != null)
            {
                Pause(top);
                foreach (var above in Snapshot().SkipWhile(a => a != existing).Skip(1).Reverse())
                    Destroy(above);
                if (singleTop || info.LaunchMode != LaunchMode.Multiple)
                {
                    Pause(existing);
                    existing.PerformNewIntent(intent);
                    Resume(existing);
                    return;
                }
                Destroy(existing);
                top = Top();
            }
            else if (singleTop && top != null && top.GetType() == type)
            {
                Pause(top);
                top.PerformNewIntent(intent);
                Resume(top);
                return;
            }

            Pause(top);
            var activity = (Activity)Activator.CreateInstance(type);
            activity.Attach(new ContextImpl());
            activity.Intent = intent;
            lock (gate)
                stack.Add(activity);
            activity.PerformCreate(null);
            if (activity.IsFinishing)
            {
                Destroy(activity);
                if (top != null)
                    Resume(top);
                return;
            }
            activity.PerformStart();
            activity.PerformResume();
            if (top != null && top != activity)
            {
                Stop(top);
                if (top.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true)
                    Destroy(top);
            }
        }

        void FinishNow(Activity activity)
        {
            if (activity.State == ActivityState.Destroyed || !Snapshot().Contains(activity))
                return;
            if (activity == Top())
            {
                bool wasInFront = activity.State == ActivityState.Resumed;
                Pause(activity);
                var below = Snapshot().TakeWhile(a => a != activity).LastOrDefault();
                if (below != null && wasInFront)
                    Resume(below);
            }
            Destroy(activity);
        }

        Activity Top()
        {
            lock (gate)
                return stack.LastOrDefault();
        }

        static void Pause(Activity activity)
        {
            if (activity?.State == ActivityState.Resumed)
                activity.PerformPause();
        }

        static void Stop(Activity activity)
        {
            Pause(activity);
            if (activity.State == ActivityState.Paused || activity.State == ActivityState.Started || activity.State == ActivityState.Created)
                activity.PerformStop();
        }

        static void Resume(Activity activity)
        {
            if (activity.State == ActivityState.Stopped)
            {
                activity.PerformRestart();
                activity.PerformStart();
            }
            else if (activity.State == ActivityState.Created)
                activity.PerformStart();
            if (activity.State != ActivityState.Resumed)
                activity.PerformResume();
        }

        void Destroy(Activity activity)
        {
            if (activity.State == ActivityState.Destroyed)
                return;
            activity.IsFinishing = true;
            Stop(activity);
            activity.PerformDestroy();
            lock (gate)
                stack.Remove(activity);
        }
    }
}
