// Stands in for Android.App.Fragment, FragmentManager and FragmentTransaction (Mono.Android).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.App
{
    /// <summary>
    /// android.app.Fragment: a part of an activity with its own view and lifecycle, following its
    /// activity's. A result it asked for comes back to its own OnActivityResult.
    /// </summary>
    public class Fragment : Java.Lang.Object
    {
        public Activity Activity { get; internal set; }

        public Context Context => Activity;

        public virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return null;
        }

        public virtual void OnViewCreated(View view, Bundle savedInstanceState)
        {
        }

        public virtual void OnActivityCreated(Bundle savedInstanceState)
        {
        }

        public virtual void OnDestroy()
        {
        }

        public virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }

        public void StartActivityForResult(Intent intent, int requestCode)
        {
            // An unattached fragment fails here with a NullReferenceException. Android throws
            // IllegalStateException instead.
            Activity.Host.StartActivity(intent, Activity, this, requestCode);
        }
    }

    /// <summary>android.app.FragmentManager: the fragments of one activity.</summary>
    public class FragmentManager : Java.Lang.Object
    {
        private readonly Activity activity;
        private readonly List<(int ContainerId, Fragment Fragment)> pending = new List<(int, Fragment)>();
        private readonly List<Fragment> added = new List<Fragment>();

        internal FragmentManager(Activity activity)
        {
            this.activity = activity;
        }

        public FragmentTransaction BeginTransaction()
        {
            return new FragmentTransaction(this);
        }

        /// <summary>Queues the transaction's additions; they run when the activity starts, or on the UI thread.</summary>
        internal void Enqueue(List<(int, Fragment)> ops)
        {
            lock (pending)
            {
                pending.AddRange(ops);
            }
            activity.Host.Post(ExecPendingActions);
        }

        /// <summary>Brings each added fragment up to its activity's state: create, view, activity created.</summary>
        internal void ExecPendingActions()
        {
            List<(int ContainerId, Fragment Fragment)> ops;
            lock (pending)
            {
                ops = new List<(int, Fragment)>(pending);
                pending.Clear();
            }
            foreach (var op in ops)
            {
                var fragment = op.Fragment;
                var container = activity.FindViewById(op.ContainerId) as ViewGroup;
                if (container == null)
                {
                    throw new ArgumentException("No view found for id 0x" + op.ContainerId.ToString("x") + " (" + activity.Host.Table.NameOf(op.ContainerId) + ") for fragment " + fragment.GetType().Name);
                }
                fragment.Activity = activity;
                added.Add(fragment);
                // Android calls onAttach before onCreate, and later onStart and onResume. This
                // stub runs only these four callbacks.
                fragment.OnCreate(null);
                var view = fragment.OnCreateView(LayoutInflater.From(activity), container, null);
                if (view != null)
                {
                    container.AddView(view);
                    fragment.OnViewCreated(view, null);
                }
                fragment.OnActivityCreated(null);
            }
        }

        internal void DispatchDestroy()
        {
            lock (pending)
            {
                pending.Clear();
            }
            foreach (var fragment in added.ToArray())
            {
                // Android also calls onDestroyView and onDetach. Fragments here stay in the added
                // list.
                fragment.OnDestroy();
            }
        }
    }

    /// <summary>android.app.FragmentTransaction: additions committed together.</summary>
    public class FragmentTransaction : Java.Lang.Object
    {
        private readonly FragmentManager manager;
        private readonly List<(int, Fragment)> ops = new List<(int, Fragment)>();
        private bool committed;

        internal FragmentTransaction(FragmentManager manager)
        {
            this.manager = manager;
        }

        public FragmentTransaction Add(int containerViewId, Fragment fragment)
        {
            ops.Add((containerViewId, fragment));
            return this;
        }

        public int Commit()
        {
            if (committed)
            {
                throw new InvalidOperationException("commit already called");
            }
            committed = true;
            manager.Enqueue(ops);
            // Always 0 here. Android returns the back stack entry's id, or a negative number when
            // the transaction was not added to the back stack.
            return 0;
        }
    }
}
