// The host's part of a launch and no more: the main thread, then MainActivity and its create
// step, as Android does. The app runs until the process is stopped.
using System.Threading;
using Android.App;
using SimpleQuiz.Droid;

Host.Start();
Host.Launch<MainActivity>();
Thread.Sleep(Timeout.Infinite);
