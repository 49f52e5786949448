// Stands in for Android.App.Activity, Application, ActivityAttribute, Result, PendingIntent and
// ActionBar (Mono.Android).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public enum Result
    {
        Canceled = 0,
        Ok = -1,
    }

    /// <summary>Declares an activity, as the manifest would; MainLauncher marks the one the phone starts.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
    }

    /// <summary>android.app.Application: the app's one process-wide context.</summary>
    public class Application : Context
    {
        internal Application(AndroidHost.Host host)
        {
            Host = host;
        }
    }

    /// <summary>
    /// android.app.Activity: one screen. The host runs its lifecycle in Android's order (see
    /// AndroidHost.Host); the activity sets its content from a layout, starts other activities, and
    /// returns a result to the one that started it for a result.
    /// </summary>
    public class Activity : Context
    {
        private FragmentManager fragmentManager;

        public Activity()
        {
        }

        public Application Application => Host.Application;

        public FragmentManager FragmentManager => fragmentManager ?? (fragmentManager = new FragmentManager(this));

        public LayoutInflater LayoutInflater => LayoutInflater.From(this);

        public bool IsFinishing { get; internal set; }

        public bool IsDestroyed { get; internal set; }

        // Lifecycle state, kept by the host.
        internal bool Started { get; set; }

        // Who asked for this activity's result.
        internal Activity ResultTo { get; set; }
        internal Fragment ResultToFragment { get; set; }
        internal int RequestCode { get; set; } = -1;
        internal Result ResultCode { get; private set; } = Result.Canceled;
        internal Intent ResultData { get; private set; }

        /// <summary>The window's content frame, holding the layout given to SetContentView.</summary>
        internal FrameLayout Content { get; private set; }

        /// <summary>Name of the layout last given to SetContentView.</summary>
        internal string LayoutName { get; private set; }

        internal void Attach(AndroidHost.Host host)
        {
            Host = host;
            Content = new FrameLayout(this);
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnRestart()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        /// <summary>Android calls it before the activity may be recreated; the host never recreates one.</summary>
        protected virtual void OnSaveInstanceState(Bundle outState)
        {
        }

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }

        /// <summary>Finishes the activity, as the back key does when nothing overrides it.</summary>
        public virtual void OnBackPressed()
        {
            Finish();
        }

        public void SetContentView(int layoutResID)
        {
            Content.RemoveAllViews();
            LayoutInflater.Inflate(layoutResID, Content, true);
            LayoutName = Host.Table.NameOf(layoutResID);
        }

        public View FindViewById(int id)
        {
            return Content.FindViewById(id);
        }

        public T FindViewById<T>(int id) where T : View
        {
            return (T)FindViewById(id);
        }

        public override void StartActivity(Intent intent)
        {
            Host.StartActivity(intent, this, null, -1);
        }

        public void StartActivityForResult(Type activityType, int requestCode)
        {
            StartActivityForResult(new Intent(this, activityType), requestCode);
        }

        public void StartActivityForResult(Intent intent, int requestCode)
        {
            Host.StartActivity(intent, this, null, requestCode);
        }

        public void SetResult(Result resultCode, Intent data)
        {
            ResultCode = resultCode;
            ResultData = data;
        }

        public virtual void Finish()
        {
            Host.Finish(this);
        }

        /// <summary>Finishes this activity and every one below it in the task, without results.</summary>
        public void FinishAffinity()
        {
            Host.FinishAffinity();
        }

        /// <summary>Transition animations are not drawn here.</summary>
        public void OverridePendingTransition(int enterAnim, int exitAnim)
        {
        }

        /// <summary>Runs the action at once on the UI thread, or queues it for the UI thread.</summary>
        public void RunOnUiThread(Action action)
        {
            Host.RunOnUiThread(action);
        }

        // Called by the host, in Android's order.
        internal void PerformCreate()
        {
            OnCreate(null);
        }

        internal void PerformStart()
        {
            fragmentManager?.ExecPendingActions();
            Started = true;
        }

        /// <summary>A stopped activity comes back to the front: restarted, then started.</summary>
        internal void PerformRestart()
        {
            OnRestart();
            PerformStart();
        }

        internal void PerformStop()
        {
            Started = false;
            OnStop();
        }

        internal void PerformDestroy()
        {
            fragmentManager?.DispatchDestroy();
            IsDestroyed = true;
            OnDestroy();
        }

        internal void DispatchActivityResult(Fragment who, int requestCode, Result resultCode, Intent data)
        {
            if (who != null)
            {
                who.OnActivityResult(requestCode, resultCode, data);
            }
            else
            {
                OnActivityResult(requestCode, resultCode, data);
            }
        }
    }

    /// <summary>android.app.ActionBar: named by a using static in SuperVActivity; nothing of it is used.</summary>
    public abstract class ActionBar : Java.Lang.Object
    {
    }

    [Flags]
    public enum PendingIntentFlags
    {
    }

    /// <summary>android.app.PendingIntent: an intent handed to the system to send later (a broadcast here).</summary>
    public sealed class PendingIntent : Java.Lang.Object
    {
        private PendingIntent()
        {
        }

        public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            return new PendingIntent();
        }
    }
}
