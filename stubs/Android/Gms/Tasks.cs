// Stands in for the Android platform (Google Play Services tasks, Android.Gms.Tasks), written from
// the app's calls. As on a phone, a task reports IsComplete before its listeners run; the listeners
// are posted to the main looper. (The binding's own task class is named differently here, so that
// it does not hide System.Threading.Tasks.Task in files importing both namespaces.)
using System.Collections.Generic;
using Android.OS;
using Android.Runtime;

namespace Android.Gms.Tasks
{
    public interface IOnSuccessListener : IJavaObject
    {
        void OnSuccess(Java.Lang.Object result);
    }

    public interface IOnFailureListener : IJavaObject
    {
        void OnFailure(Java.Lang.Exception e);
    }

    public class GmsTask : Java.Lang.Object
    {
        readonly object gate = new object();
        readonly List<IOnSuccessListener> successListeners = new List<IOnSuccessListener>();
        readonly List<IOnFailureListener> failureListeners = new List<IOnFailureListener>();
        bool done;

        /// <summary>When true the listeners run before IsComplete turns true (the reverse of the
        /// phone's order); for trying the other order.</summary>
        public static bool CompleteAfterListeners { get; set; }

        public bool IsComplete { get; private set; }
        public bool IsSuccessful { get; private set; }
        public Java.Lang.Object Result { get; private set; }
        public Java.Lang.Exception Exception { get; private set; }

        public GmsTask AddOnSuccessListener(IOnSuccessListener listener)
        {
            lock (gate)
            {
                if (!done)
                {
                    successListeners.Add(listener);
                    return this;
                }
            }
            if (IsSuccessful)
                Looper.MainLooper.Post(() => listener.OnSuccess(Result));
            return this;
        }

        public GmsTask AddOnFailureListener(IOnFailureListener listener)
        {
            lock (gate)
            {
                if (!done)
                {
                    failureListeners.Add(listener);
                    return this;
                }
            }
            if (!IsSuccessful)
                Looper.MainLooper.Post(() => listener.OnFailure(Exception));
            return this;
        }

        internal void SetResult(Java.Lang.Object result) => Finish(true, result, null);

        internal void SetException(Java.Lang.Exception error) => Finish(false, null, error);

        void Finish(bool success, Java.Lang.Object result, Java.Lang.Exception error)
        {
            List<IOnSuccessListener> onSuccess;
            List<IOnFailureListener> onFailure;
            lock (gate)
            {
                done = true;
                IsSuccessful = success;
                Result = result;
                Exception = error;
                onSuccess = new List<IOnSuccessListener>(successListeners);
                onFailure = new List<IOnFailureListener>(failureListeners);
            }
            bool after = CompleteAfterListeners;
            if (!after)
                IsComplete = true;
            Looper.MainLooper.Post(() =>
            {
                if (success)
                    onSuccess.ForEach(l => l.OnSuccess(result));
                else
                    onFailure.ForEach(l => l.OnFailure(error));
                if (after)
                    IsComplete = true;
            });
        }
    }
}
