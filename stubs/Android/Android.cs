// Stand-in for the Android device: the few Android types that the Android head calls, and the
// host's part of a launch (the main thread and the activity's create step). It plays no sound and
// shows no window: it prints one line for what a person would hear or see.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Android.Content
{
    public class Context
    {
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation
    {
        Unspecified = -1,
        Landscape = 0,
        Portrait = 1
    }
}

namespace Android.OS
{
    public class Bundle
    {
    }
}

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8
    }
}

namespace Android.Net
{
    public class Uri
    {
        private readonly string uri;

        private Uri(string uri)
        {
            this.uri = uri;
        }

        public static Uri Parse(string uriString)
        {
            return new Uri(uriString ?? throw new ArgumentNullException(nameof(uriString)));
        }

        public override string ToString()
        {
            return uri;
        }
    }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        /// <summary>
        /// On a device it fixes the ids of library resources; here there are none to fix.
        /// </summary>
        public static void UpdateIdValues()
        {
        }
    }
}

namespace Android.Media
{
    using Android.Content;

    public class MediaPlayer
    {
        private readonly Net.Uri uri;

        /// <summary>
        /// The address of the last sound started, for the tests to read.
        /// </summary>
        public static string LastStarted { get; private set; }

        /// <summary>
        /// The players created and not yet released, whose native resources a device still holds;
        /// for the tests to read.
        /// </summary>
        public static int Unreleased { get; private set; }

        private MediaPlayer(Net.Uri uri)
        {
            this.uri = uri;
        }

        public static MediaPlayer Create(Context context, Net.Uri uri)
        {
            Unreleased++;
            return new MediaPlayer(uri);
        }

        public void Start()
        {
            LastStarted = uri.ToString();
            Console.WriteLine($"[sound] {uri}");
        }

        public void Stop()
        {
        }

        public void Release()
        {
            Unreleased--;
        }
    }
}

namespace Android.App
{
    using Android.Content;
    using Android.Content.PM;
    using Android.OS;

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
    }

    public class Application : Context
    {
        public static Context Context { get; } = new Application();
    }

    public class Activity : Context
    {
        public ScreenOrientation RequestedOrientation { get; set; } = ScreenOrientation.Unspecified;

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        internal void PerformCreate(Bundle savedInstanceState)
        {
            OnCreate(savedInstanceState);
        }
    }

    /// <summary>
    /// The host's part: one main thread, like Android's main looper, on which the activity is
    /// created and every UI callback and await continuation runs.
    /// </summary>
    public static class Host
    {
        private static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        private static Thread thread;

        /// <summary>
        /// What the main thread threw and nothing caught: on a device the app would crash.
        /// </summary>
        public static List<Exception> Errors { get; } = new List<Exception>();

        public static bool IsMainThread => Thread.CurrentThread == thread;

        /// <summary>
        /// How many launches there have been: each runs in a new process on a device.
        /// </summary>
        internal static int Launches { get; private set; }

        public static void Start()
        {
            lock (queue)
            {
                if (thread != null)
                    return;
                thread = new Thread(Loop) { IsBackground = true, Name = "main" };
                thread.Start();
            }
        }

        private static void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new MainThreadContext());
            foreach (var action in queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Errors.Add(e);
                    Console.WriteLine($"[crash] {e}");
                }
            }
        }

        public static void Post(Action action)
        {
            queue.Add(action);
        }

        /// <summary>
        /// Runs the work on the main thread and gives its result.
        /// </summary>
        public static Task<T> Run<T>(Func<Task<T>> work)
        {
            var result = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Post(async () =>
            {
                try
                {
                    result.SetResult(await work());
                }
                catch (Exception e)
                {
                    result.SetException(e);
                }
            });
            return result.Task;
        }

        public static Task Run(Func<Task> work)
        {
            return Run(async () => { await work(); return true; });
        }

        /// <summary>
        /// Creates the activity on the main thread and runs its create step, as Android does at
        /// launch.
        /// </summary>
        public static T Launch<T>(Bundle savedInstanceState = null) where T : Activity, new()
        {
            Start();
            return Run(() =>
            {
                Launches++;
                var activity = new T();
                activity.PerformCreate(savedInstanceState);
                return Task.FromResult(activity);
            }).GetAwaiter().GetResult();
        }

        private class MainThreadContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state)
            {
                Host.Post(() => d(state));
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                if (IsMainThread)
                    d(state);
                else
                    Run(() => { d(state); return Task.CompletedTask; }).Wait();
            }

            public override SynchronizationContext CreateCopy()
            {
                return this;
            }
        }
    }
}
