// Host runtime (not an Android API): the phone. It loads nothing itself; it is given the app's assembly,
// starts its MainLauncher activity, runs the activities' lifecycle in Android's order on one UI thread
// (the thread that drives the host), and takes the commands a finger would give. The console program
// (stubs/AndroidHost) and the tests drive the app through it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Views;
using Android.Widget;
using Xamarin.Essentials;

namespace AndroidHost
{
    /// <summary>
    /// The phone the app runs on. Every public method is a command given on the UI thread: it runs what
    /// the command triggers, then everything queued for the UI thread (lifecycle steps, RunOnUiThread
    /// calls of the app's threads and timers) before it returns.
    /// </summary>
    public sealed partial class Host : IDisposable
    {
        private readonly object gate = new object();
        private readonly Queue<Action> queue = new Queue<Action>();
        private readonly List<Activity> stack = new List<Activity>();
        private readonly List<Dialog> dialogs = new List<Dialog>();
        private readonly List<string> toasts = new List<string>();
        private readonly List<ChooserRequest> choosers = new List<ChooserRequest>();
        private readonly List<string> browsers = new List<string>();
        private int uiThreadId;

        public Host(Assembly appAssembly)
        {
            AppAssembly = appAssembly;
            Table = new ResourceTable(appAssembly);
            Resources = new Resources(Table);
            Assets = new AssetManager();
            Application = new Application(this);
        }

        /// <summary>The host last started (Xamarin.Essentials' static calls reach it).</summary>
        public static Host Current { get; private set; }

        public Assembly AppAssembly { get; }

        internal ResourceTable Table { get; }

        internal Resources Resources { get; }

        internal AssetManager Assets { get; }

        internal Application Application { get; }

        /// <summary>The activity on top (the one on screen), or null once the app has closed.</summary>
        public Activity CurrentActivity
        {
            get
            {
                lock (gate)
                {
                    return stack.LastOrDefault();
                }
            }
        }

        /// <summary>The task's activities, bottom first.</summary>
        public IReadOnlyList<Activity> Activities
        {
            get
            {
                lock (gate)
                {
                    return stack.ToList();
                }
            }
        }

        /// <summary>True once the app has closed: FinishAffinity, its last activity finished, quit, or a crash.</summary>
        public bool IsClosed { get; private set; }

        /// <summary>The exception that crashed the app on the UI thread, if one did.</summary>
        public Exception Crash { get; private set; }

        /// <summary>Every toast shown, oldest first.</summary>
        public IReadOnlyList<string> Toasts
        {
            get
            {
                lock (gate)
                {
                    return toasts.ToList();
                }
            }
        }

        /// <summary>Every intent sent out of the app (e-mail chooser), oldest first.</summary>
        public IReadOnlyList<ChooserRequest> ChooserRequests
        {
            get
            {
                lock (gate)
                {
                    return choosers.ToList();
                }
            }
        }

        /// <summary>Every URL given to Browser.OpenAsync, oldest first.</summary>
        public IReadOnlyList<string> BrowserRequests
        {
            get
            {
                lock (gate)
                {
                    return browsers.ToList();
                }
            }
        }

        /// <summary>The dialog on top of the current activity, if one is showing.</summary>
        public Dialog OpenDialog
        {
            get
            {
                var top = CurrentActivity;
                lock (gate)
                {
                    return dialogs.LastOrDefault(d => d.IsShowing && d.Context == top);
                }
            }
        }

        /// <summary>
        /// Loads the devices file (if given) and starts the activity marked MainLauncher, as the phone's
        /// launcher does.
        /// </summary>
        public void Start(string devicesFile = null)
        {
            BindUiThread();
            Current = this;
            Accelerometer.Reset();
            if (devicesFile != null)
            {
                Devices.Load(devicesFile);
            }
            var launcher = AppAssembly.GetTypes().FirstOrDefault(t => typeof(Activity).IsAssignableFrom(t)
                && t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true)
                ?? throw new InvalidOperationException("No activity of " + AppAssembly.GetName().Name + " has [Activity(MainLauncher = true)].");
            Command(() => StartActivity(new Intent(Application, launcher) { Action = Intent.ActionMain }, null, null, -1));
        }

        /// <summary>Taps a view (by id name, #number or text, as the screen lists it): its click, or a toggle for a check or radio button.</summary>
        public void Tap(string view)
        {
            Command(() =>
            {
                var target = Reachable(view);
                if (target.Enabled)
                {
                    target.PerformClick();
                }
            });
        }

        /// <summary>Types text into an EditText, replacing what it held.</summary>
        public void Type(string view, string text)
        {
            Command(() =>
            {
                if (!(Reachable(view) is EditText edit))
                {
                    throw new CommandException(view + " is not an EditText");
                }
                if (edit.Enabled)
                {
                    edit.Text = text;
                }
            });
        }

        /// <summary>Picks item <paramref name="position"/> (from 0) of a spinner.</summary>
        public void Select(string view, int position)
        {
            Command(() =>
            {
                if (!(Reachable(view) is Spinner spinner))
                {
                    throw new CommandException(view + " is not a Spinner");
                }
                if (spinner.Adapter == null || position < 0 || position >= spinner.Adapter.Count)
                {
                    throw new CommandException(view + " has no item " + position);
                }
                spinner.SetSelection(position);
            });
        }

        /// <summary>Presses button <paramref name="number"/> of the open dialog: 1 positive, 2 negative.</summary>
        public void PressDialogButton(int number)
        {
            Command(() =>
            {
                if (!(OpenDialog is AlertDialog dialog) || !dialog.Buttons.Any())
                {
                    throw new CommandException("no dialog with buttons is open");
                }
                if (!dialog.Buttons.Any(b => b.Number == number))
                {
                    throw new CommandException("the dialog has no button " + number);
                }
                dialog.Press(number);
            });
        }

        /// <summary>The back key: cancels an open dialog if it may be cancelled, else goes to the activity.</summary>
        public void Back()
        {
            Command(() =>
            {
                var dialog = OpenDialog;
                if (dialog != null)
                {
                    if (dialog.Cancelable)
                    {
                        dialog.Cancel();
                    }
                    return;
                }
                CurrentActivity.OnBackPressed();
            });
        }

        /// <summary>Shakes the phone: raises Accelerometer.ShakeDetected if the app monitors it; false if not.</summary>
        public bool Shake()
        {
            var shaken = false;
            Command(() => shaken = Accelerometer.Shake());
            return shaken;
        }

        /// <summary>Starts an activity of the app by class name (full or short), as `adb shell am start` does.</summary>
        public void StartActivity(string className)
        {
            Command(() =>
            {
                var types = AppAssembly.GetTypes().Where(t => typeof(Activity).IsAssignableFrom(t) && !t.IsAbstract).ToList();
                var type = types.FirstOrDefault(t => t.FullName == className)
                    ?? types.FirstOrDefault(t => string.Equals(t.FullName, className, StringComparison.OrdinalIgnoreCase))
                    ?? types.FirstOrDefault(t => string.Equals(t.Name, className, StringComparison.OrdinalIgnoreCase))
                    ?? throw new CommandException("no activity class " + className);
                StartActivity(new Intent(Application, type), null, null, -1);
            });
        }

        /// <summary>Lets time pass, running what the app's threads and timers queue for the UI thread meanwhile.</summary>
        public void Wait(double seconds)
        {
            Command(() =>
            {
                var deadline = DateTime.UtcNow.AddSeconds(seconds);
                while (true)
                {
                    Drain();
                    var left = deadline - DateTime.UtcNow;
                    if (left <= TimeSpan.Zero || IsClosed)
                    {
                        break;
                    }
                    lock (queue)
                    {
                        if (queue.Count == 0)
                        {
                            Monitor.Wait(queue, left);
                        }
                    }
                }
            });
        }

        /// <summary>Closes the app: every activity is stopped and destroyed, top first.</summary>
        public void Quit()
        {
            if (IsClosed)
            {
                return;
            }
            BindUiThread();
            FinishAll();
            Drain();
            IsClosed = true;
        }

        public void Dispose()
        {
            Quit();
        }

        /// <summary>Runs one console line and returns what the console prints: an error line if any, then the screen.</summary>
        public string Run(string line)
        {
            var words = (line ?? string.Empty).Trim().Split(new[] { ' ', '\t' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return Screen();
            }
            try
            {
                var command = words[0].ToLowerInvariant();
                var argument = words.Length > 1 ? words[1] : null;
                var rest = words.Length > 2 ? words[2] : null;
                if (IsClosed && command != "screen" && command != "quit")
                {
                    throw new CommandException("the app has closed");
                }
                switch (command)
                {
                    case "tap":
                        Tap(Required(argument, "tap ID"));
                        break;
                    case "type":
                        Type(Required(argument, "type ID TEXT"), rest ?? string.Empty);
                        break;
                    case "select":
                        Select(Required(argument, "select ID N"), Number(rest, "select ID N"));
                        break;
                    case "dialog":
                        PressDialogButton(Number(argument, "dialog N"));
                        break;
                    case "back":
                        Back();
                        break;
                    case "shake":
                        if (!Shake())
                        {
                            return "(nothing monitors the accelerometer)\n" + Screen();
                        }
                        break;
                    case "start":
                        StartActivity(Required(argument, "start CLASS"));
                        break;
                    case "wait":
                        Wait(double.Parse(Required(argument, "wait SECONDS"), System.Globalization.CultureInfo.InvariantCulture));
                        break;
                    case "screen":
                        if (!IsClosed)
                        {
                            Command(() => { });
                        }
                        break;
                    case "quit":
                        Quit();
                        return "bye\n";
                    default:
                        throw new CommandException("commands: tap ID | type ID TEXT | select ID N | dialog N | back | shake | start CLASS | wait SECONDS | screen | quit");
                }
                return Screen();
            }
            catch (CommandException e)
            {
                return "error: " + e.Message + "\n" + Screen();
            }
            catch (FormatException e) when (Crash == null)
            {
                return "error: " + e.Message + "\n" + Screen();
            }
            catch (Exception e)
            {
                return "CRASH: " + e + "\n";
            }
        }

        private static string Required(string value, string usage)
        {
            return value ?? throw new CommandException("usage: " + usage);
        }

        private static int Number(string value, string usage)
        {
            return int.TryParse(Required(value, usage), out var number) ? number : throw new CommandException("usage: " + usage);
        }

        // ---- The UI thread ----

        /// <summary>The thread giving commands is the UI thread.</summary>
        private void BindUiThread()
        {
            uiThreadId = Environment.CurrentManagedThreadId;
        }

        internal bool IsUiThread => Environment.CurrentManagedThreadId == uiThreadId;

        /// <summary>Runs a command on the UI thread, then what it queued. An exception is the app crashing.</summary>
        private void Command(Action action)
        {
            BindUiThread();
            if (IsClosed)
            {
                throw new CommandException("the app has closed");
            }
            try
            {
                action();
                Drain();
            }
            catch (CommandException)
            {
                throw;
            }
            catch (Exception e)
            {
                Crash = e;
                IsClosed = true;
                throw;
            }
        }

        /// <summary>Queues an action for the UI thread (Android's Handler.post on the main looper).</summary>
        internal void Post(Action action)
        {
            lock (queue)
            {
                queue.Enqueue(action);
                Monitor.PulseAll(queue);
            }
        }

        internal void RunOnUiThread(Action action)
        {
            if (IsUiThread)
            {
                action();
            }
            else
            {
                Post(action);
            }
        }

        /// <summary>Runs everything queued for the UI thread, including what that queues in turn.</summary>
        private void Drain()
        {
            while (true)
            {
                Action next;
                lock (queue)
                {
                    if (queue.Count == 0)
                    {
                        return;
                    }
                    next = queue.Dequeue();
                }
                next();
            }
        }

        // ---- Activities ----

        /// <summary>
        /// startActivity: an intent naming an activity launches it once the caller's handler has returned;
        /// one naming only an action (the e-mail chooser) leaves the app and is recorded.
        /// </summary>
        internal void StartActivity(Intent intent, Activity caller, Fragment fragment, int requestCode)
        {
            if (intent.ComponentType == null)
            {
                lock (gate)
                {
                    choosers.Add(new ChooserRequest(intent));
                }
                return;
            }
            if (!typeof(Activity).IsAssignableFrom(intent.ComponentType))
            {
                throw new InvalidOperationException("ActivityNotFoundException: " + intent.ComponentType.FullName + " is not an activity");
            }
            Post(() => Launch(intent, caller, fragment, requestCode));
        }

        /// <summary>The new activity is created and started, then the caller stopped.</summary>
        private void Launch(Intent intent, Activity caller, Fragment fragment, int requestCode)
        {
            if (IsClosed)
            {
                return;
            }
            var previous = CurrentActivity;
            Activity activity;
            try
            {
                activity = (Activity)Activator.CreateInstance(intent.ComponentType);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
            activity.Attach(this);
            if (caller != null && requestCode >= 0)
            {
                activity.ResultTo = caller;
                activity.ResultToFragment = fragment;
                activity.RequestCode = requestCode;
            }
            lock (gate)
            {
                stack.Add(activity);
            }
            activity.PerformCreate();
            if (activity.IsFinishing)
            {
                return;
            }
            activity.PerformStart();
            if (previous != null && previous.Started)
            {
                previous.PerformStop();
            }
        }

        internal void Finish(Activity activity)
        {
            if (activity.IsFinishing)
            {
                return;
            }
            activity.IsFinishing = true;
            Post(() => Close(activity));
        }

        /// <summary>
        /// The one below the finished activity is restarted and given the result it asked for; then the
        /// finished one is stopped and destroyed.
        /// </summary>
        private void Close(Activity activity)
        {
            bool wasTop;
            lock (gate)
            {
                if (!stack.Contains(activity))
                {
                    return;
                }
                wasTop = stack.Last() == activity;
            }
            Activity below;
            lock (gate)
            {
                stack.Remove(activity);
                below = stack.LastOrDefault();
            }
            if (wasTop && below != null && !below.Started)
            {
                below.PerformRestart();
            }
            if (activity.ResultTo != null && !activity.ResultTo.IsDestroyed)
            {
                activity.ResultTo.DispatchActivityResult(activity.ResultToFragment, activity.RequestCode, activity.ResultCode, activity.ResultData);
            }
            Destroy(activity);
            if (CurrentActivity == null)
            {
                IsClosed = true;
            }
        }

        internal void FinishAffinity()
        {
            foreach (var activity in Activities)
            {
                activity.IsFinishing = true;
            }
            Post(FinishAll);
        }

        /// <summary>Stops and destroys every activity, top first, without results; the app is closed.</summary>
        private void FinishAll()
        {
            foreach (var activity in Activities.AsEnumerable().Reverse())
            {
                activity.IsFinishing = true;
                lock (gate)
                {
                    stack.Remove(activity);
                }
                Destroy(activity);
            }
            IsClosed = true;
        }

        /// <summary>Stops (if started) and destroys an activity; its dialogs leave with its window.</summary>
        private void Destroy(Activity activity)
        {
            if (activity.Started)
            {
                activity.PerformStop();
            }
            lock (gate)
            {
                dialogs.RemoveAll(d => d.Context == activity);
            }
            activity.PerformDestroy();
        }

        // ---- What the app shows ----

        internal void DialogShown(Dialog dialog)
        {
            lock (gate)
            {
                dialogs.Remove(dialog);
                dialogs.Add(dialog);
            }
        }

        internal void DialogDismissed(Dialog dialog)
        {
            lock (gate)
            {
                dialogs.Remove(dialog);
            }
        }

        internal void ShowToast(string text)
        {
            lock (gate)
            {
                toasts.Add(text);
            }
        }

        internal void BrowserOpened(string url)
        {
            lock (gate)
            {
                browsers.Add(url);
            }
        }

        /// <summary>A mistake in a command (no such view, no dialog...), not a crash of the app.</summary>
        private sealed class CommandException : InvalidOperationException
        {
            public CommandException(string message) : base(message)
            {
            }
        }
    }

    /// <summary>An intent the app sent out of itself (through Intent.CreateChooser): what it asked for.</summary>
    public sealed class ChooserRequest
    {
        internal ChooserRequest(Intent intent)
        {
            var target = intent.Action == Intent.ActionChooser ? intent.GetParcelableExtra(Intent.ExtraIntent) as Intent : intent;
            Title = intent.Action == Intent.ActionChooser ? intent.GetStringExtra(Intent.ExtraTitle) : null;
            Action = target?.Action;
            Type = target?.Type;
            To = target?.GetStringArrayExtra(Intent.ExtraEmail);
            Cc = target?.GetStringArrayExtra(Intent.ExtraCc);
            Subject = target?.GetStringExtra(Intent.ExtraSubject);
            Text = target?.GetStringExtra(Intent.ExtraText);
            Attachment = (target?.GetParcelableExtra(Intent.ExtraStream) as Android.Net.Uri)?.Path;
        }

        /// <summary>The chooser's title.</summary>
        public string Title { get; }

        public string Action { get; }

        /// <summary>The MIME type, e.g. message/rfc822.</summary>
        public string Type { get; }

        public string[] To { get; }

        public string[] Cc { get; }

        public string Subject { get; }

        public string Text { get; }

        /// <summary>The attached file's path (from the EXTRA_STREAM file Uri).</summary>
        public string Attachment { get; }
    }
}
