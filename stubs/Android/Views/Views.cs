// Stands in for Android.Views (Mono.Android): View, ViewGroup, LayoutInflater.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8,
    }

    /// <summary>android.view.ViewParent.</summary>
    public interface IViewParent
    {
        IViewParent Parent { get; }
    }

    /// <summary>
    /// android.view.View: id, tag, visibility, enabled state, background and the click listener (a Click
    /// handler, or the activity method named by the layout's android:onClick).
    /// </summary>
    public class View : Java.Lang.Object
    {
        public const int NoId = -1;

        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public int Id { get; set; } = NoId;

        /// <summary>The name of the layout's android:id, also when the app's Resource has no field for it.</summary>
        internal string IdName { get; set; }

        public Java.Lang.Object Tag { get; set; }

        public ViewStates Visibility { get; set; }

        public bool Enabled { get; set; } = true;

        public IViewParent Parent { get; internal set; }

        public ViewGroup.LayoutParams LayoutParameters { get; set; }

        public Drawable Background { get; set; }

        public event EventHandler Click;

        /// <summary>The method named by android:onClick, looked up on the context when clicked.</summary>
        internal string OnClickMethod { get; set; }

        internal bool HasClickListener => Click != null || OnClickMethod != null;

        public void SetBackgroundColor(Color color)
        {
            Background = new ColorDrawable(color);
        }

        public void SetPadding(int left, int top, int right, int bottom)
        {
        }

        /// <summary>Calls the click listener, if there is one; true when there was.</summary>
        public virtual bool PerformClick()
        {
            if (Click != null)
            {
                Click(this, EventArgs.Empty);
                return true;
            }
            if (OnClickMethod != null)
            {
                CallDeclaredOnClick();
                return true;
            }
            return false;
        }

        private void CallDeclaredOnClick()
        {
            var methods = Context.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance);
            var method = methods.FirstOrDefault(m => IsExportedAs(m, OnClickMethod))
                ?? methods.FirstOrDefault(m => m.Name == OnClickMethod && TakesView(m));
            if (method == null)
            {
                throw new InvalidOperationException("Could not find method " + OnClickMethod + "(View) in a parent or ancestor Context for android:onClick attribute defined on view class " + GetType().Name + (IdName == null ? string.Empty : " with id '" + IdName + "'"));
            }
            try
            {
                method.Invoke(Context, new object[] { this });
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        private static bool IsExportedAs(MethodInfo method, string name)
        {
            var export = method.GetCustomAttribute<Java.Interop.ExportAttribute>();
            return export != null && (export.Name ?? method.Name) == name && TakesView(method);
        }

        private static bool TakesView(MethodInfo method)
        {
            var parameters = method.GetParameters();
            return parameters.Length == 1 && parameters[0].ParameterType.IsAssignableFrom(typeof(View));
        }

        public View FindViewById(int id)
        {
            // Unlike Android, which returns null for NO_ID, asking for -1 here finds the first
            // view still without an id, since every view starts at NoId.
            return FindViewTraversal(id);
        }

        public T FindViewById<T>(int id) where T : View
        {
            return (T)FindViewById(id);
        }

        internal virtual View FindViewTraversal(int id)
        {
            return id == Id ? this : null;
        }

        /// <summary>The view and all its descendants, depth first.</summary>
        internal virtual IEnumerable<View> Descendants()
        {
            yield return this;
        }
    }

    /// <summary>android.view.ViewGroup: a view holding child views.</summary>
    public class ViewGroup : View, IViewParent
    {
        private readonly List<View> children = new List<View>();

        public ViewGroup(Context context) : base(context)
        {
        }

        public virtual void AddView(View child)
        {
            if (child.Parent != null)
            {
                throw new InvalidOperationException("The specified child already has a parent. You must call removeView() on the child's parent first.");
            }
            children.Add(child);
            child.Parent = this;
        }

        public virtual void RemoveAllViews()
        {
            foreach (var child in children)
            {
                child.Parent = null;
            }
            children.Clear();
        }

        internal IReadOnlyList<View> Children => children;

        internal override View FindViewTraversal(int id)
        {
            if (id == Id)
            {
                return this;
            }
            foreach (var child in children)
            {
                var found = child.FindViewTraversal(id);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        internal override IEnumerable<View> Descendants()
        {
            yield return this;
            foreach (var child in children.ToList())
            {
                foreach (var view in child.Descendants())
                {
                    yield return view;
                }
            }
        }

        /// <summary>android.view.ViewGroup.LayoutParams: a child's width and height.</summary>
        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public int Width { get; set; }

            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            /// <summary>
            /// Holds width and height only; Android's margin fields and setters are absent.
            /// </summary>
            public MarginLayoutParams(int width, int height) : base(width, height)
            {
            }
        }
    }

    /// <summary>android.view.LayoutInflater: builds views from the app's Resources/layout/*.xml.</summary>
    public class LayoutInflater : Java.Lang.Object
    {
        private LayoutInflater(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public static LayoutInflater From(Context context)
        {
            return new LayoutInflater(context);
        }

        public View Inflate(int resource, ViewGroup root)
        {
            return Inflate(resource, root, root != null);
        }

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var view = AndroidHost.LayoutReader.Inflate(Context, resource, root);
            if (root != null && attachToRoot)
            {
                root.AddView(view);
                return root;
            }
            return view;
        }
    }
}
