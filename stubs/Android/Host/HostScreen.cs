// Host runtime (not an Android API): what the phone's screen shows, as text, and finding the views a
// finger can reach.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Android.App;
using Android.Views;
using Android.Widget;
using Com.Syncfusion.Gauges.SfCircularGauge;
using OxyPlot.Axes;
using OxyPlot.Series;
using OxyPlot.Xamarin.Android;

namespace AndroidHost
{
    public sealed partial class Host
    {
        private int toastsShown;
        private int choosersShown;
        private int browsersShown;

        /// <summary>
        /// The view with this id name in the current activity (its fragments included) or the open
        /// dialog's view, shown or not; null if there is none.
        /// </summary>
        public View FindView(string idName)
        {
            return Roots().SelectMany(r => r.Descendants()).FirstOrDefault(v => v.IdName == idName);
        }

        public T FindView<T>(string idName) where T : View
        {
            return (T)FindView(idName);
        }

        private IEnumerable<View> Roots()
        {
            if (OpenDialog is AlertDialog dialog && dialog.View != null)
            {
                yield return dialog.View;
            }
            var activity = CurrentActivity;
            if (activity != null)
            {
                yield return activity.Content;
            }
        }

        /// <summary>
        /// The shown view a finger can reach by id name, #number or text: in the open dialog if there is
        /// one, else in the current activity.
        /// </summary>
        private View Reachable(string handle)
        {
            var dialog = OpenDialog;
            View root;
            if (dialog != null)
            {
                root = (dialog as AlertDialog)?.View ?? throw new CommandException("a dialog without views is open (use dialog N or back)");
            }
            else
            {
                root = CurrentActivity?.Content ?? throw new CommandException("no activity is on screen");
            }
            var all = root.Descendants().ToList();
            var view = all.FirstOrDefault(v => v.IdName == handle)
                ?? all.FirstOrDefault(v => string.Equals(v.IdName, handle, StringComparison.OrdinalIgnoreCase));
            if (view == null && handle.StartsWith("#", StringComparison.Ordinal) && int.TryParse(handle.Substring(1), out var number) && number >= 0 && number < all.Count)
            {
                view = all[number];
            }
            if (view == null)
            {
                var byText = all.Where(v => v is TextView t && string.Equals(t.Text, handle, StringComparison.OrdinalIgnoreCase) && IsShown(v, root)).ToList();
                view = byText.FirstOrDefault(v => v.HasClickListener || v is CompoundButton) ?? byText.FirstOrDefault();
            }
            if (view == null)
            {
                throw new CommandException("no view '" + handle + "' on screen" + (dialog != null ? " (a dialog is open)" : string.Empty));
            }
            if (!IsShown(view, root))
            {
                throw new CommandException(handle + " is not shown");
            }
            return view;
        }

        private static bool IsShown(View view, View root)
        {
            for (var v = view; v != null; v = v == root ? null : v.Parent as View)
            {
                if (v.Visibility != ViewStates.Visible)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The screen as text: the current activity and its layout, its views (id name or #number, type,
        /// text, state), open dialogs with their numbered buttons, then what came since the last screen
        /// (toasts, e-mails sent to a chooser, pages opened).
        /// </summary>
        public string Screen()
        {
            var text = new StringBuilder();
            var activity = CurrentActivity;
            if (activity == null)
            {
                text.AppendLine(Crash != null ? "== the app crashed: " + Crash.GetType().Name + ": " + Crash.Message : "== the app has closed");
            }
            else
            {
                text.AppendLine("== " + activity.GetType().FullName + " (" + (activity.LayoutName ?? "no layout") + ")");
                WriteViews(text, activity.Content, 1);
                List<Dialog> open;
                lock (gate)
                {
                    open = dialogs.Where(d => d.IsShowing && d.Context == activity).ToList();
                }
                foreach (var dialog in open)
                {
                    WriteDialog(text, dialog);
                }
            }
            lock (gate)
            {
                foreach (var toast in toasts.Skip(toastsShown))
                {
                    text.AppendLine("toast " + Quote(toast));
                }
                toastsShown = toasts.Count;
                foreach (var chooser in choosers.Skip(choosersShown))
                {
                    text.AppendLine("chooser " + Quote(chooser.Title) + ": " + chooser.Action + " " + chooser.Type
                        + (chooser.To != null ? " to " + string.Join(",", chooser.To) : string.Empty)
                        + (chooser.Cc != null ? " cc " + string.Join(",", chooser.Cc) : string.Empty)
                        + " subject " + Quote(chooser.Subject) + " text " + Quote(chooser.Text)
                        + " attachment " + (chooser.Attachment ?? "none"));
                }
                choosersShown = choosers.Count;
                foreach (var url in browsers.Skip(browsersShown))
                {
                    text.AppendLine("browser " + url);
                }
                browsersShown = browsers.Count;
            }
            return text.ToString();
        }

        private void WriteDialog(StringBuilder text, Dialog dialog)
        {
            var line = new StringBuilder("dialog");
            if (dialog.Title != null)
            {
                line.Append(' ').Append(Quote(dialog.Title));
            }
            if (dialog is AlertDialog alert)
            {
                if (alert.Message != null)
                {
                    line.Append(' ').Append(Quote(alert.Message));
                }
                foreach (var button in alert.Buttons)
                {
                    line.Append(" [").Append(button.Number).Append("] ").Append(button.Text);
                }
                text.AppendLine(line.ToString());
                if (alert.View != null)
                {
                    WriteViews(text, alert.View, 1);
                }
                return;
            }
            text.AppendLine(line.ToString());
        }

        /// <summary>
        /// Lists a view tree: a view with an id, a text, a listener or a state of its own gets a line;
        /// containers without an id only pass their children on; children of hidden views are left out.
        /// </summary>
        private static void WriteViews(StringBuilder text, View root, int depth)
        {
            var all = root.Descendants().ToList();
            Write(text, root, depth, all);
        }

        private static void Write(StringBuilder text, View view, int depth, List<View> all)
        {
            var group = view as ViewGroup;
            var listed = view.IdName != null || IsWorthALine(view);
            if (listed)
            {
                var handle = view.IdName ?? "#" + all.IndexOf(view);
                text.Append(new string(' ', depth * 2)).Append(handle).Append(' ').AppendLine(Describe(view));
            }
            if (group == null || view.Visibility != ViewStates.Visible)
            {
                return;
            }
            foreach (var child in group.Children.ToList())
            {
                Write(text, child, listed ? depth + 1 : depth, all);
            }
        }

        private static bool IsWorthALine(View view)
        {
            return view.HasClickListener || view is TextView t && t.Text.Length > 0 || view is EditText
                || view is CompoundButton || view is Spinner || view is PlotView || view is SfCircularGauge;
        }

        private static string Describe(View view)
        {
            var line = new StringBuilder(view.GetType().Name);
            if (view is TextView textView && !(view is CompoundButton && textView.Text.Length == 0))
            {
                line.Append(' ').Append(Quote(textView.Text));
            }
            if (view is CompoundButton button)
            {
                line.Append(button.Checked ? " checked" : " unchecked");
            }
            if (view is Spinner spinner)
            {
                var count = spinner.Adapter?.Count ?? 0;
                line.Append(spinner.SelectedItemPosition >= 0
                    ? " " + Quote(Convert.ToString(spinner.SelectedItem, CultureInfo.InvariantCulture)) + " item " + spinner.SelectedItemPosition + " of " + count
                    : " empty");
            }
            if (view is PlotView plot)
            {
                line.Append(Describe(plot));
            }
            if (view is SfCircularGauge gauge)
            {
                foreach (var scale in gauge.CircularScales)
                {
                    line.Append(" scale ").Append(Number(scale.StartValue)).Append("..").Append(Number(scale.EndValue));
                }
                foreach (var needle in gauge.CircularScales.SelectMany(s => s.CircularPointers).OfType<NeedlePointer>())
                {
                    line.Append(" needle ").Append(Number(needle.Value));
                }
            }
            if (view.Visibility == ViewStates.Invisible)
            {
                line.Append(" invisible");
            }
            if (view.Visibility == ViewStates.Gone)
            {
                line.Append(" gone");
            }
            if (!view.Enabled)
            {
                line.Append(" disabled");
            }
            return line.ToString();
        }

        private static string Describe(PlotView plot)
        {
            var model = plot.Model;
            if (model == null)
            {
                return " no model";
            }
            var timeAxis = model.Axes.OfType<DateTimeAxis>().Any();
            var text = new StringBuilder();
            foreach (var axis in model.Axes.Where(a => a.IsVertical() && !double.IsNaN(a.Maximum)))
            {
                text.Append(" y max ").Append(Number(axis.Maximum));
            }
            var index = 0;
            foreach (var series in model.Series.ToList())
            {
                text.Append(" series ").Append(++index).Append(':');
                if (series is DataPointSeries points)
                {
                    var count = points.Points.Count;
                    text.Append(' ').Append(count).Append(" points");
                    if (count > 0)
                    {
                        var last = points.Points[count - 1];
                        var x = timeAxis ? DateTimeAxis.ToDateTime(last.X, TimeSpan.FromMilliseconds(1)).ToString("HH:mm:ss", CultureInfo.InvariantCulture) : Number(last.X);
                        text.Append(" last (").Append(x).Append(", ").Append(Number(last.Y)).Append(')');
                    }
                }
                else
                {
                    text.Append(' ').Append(series.GetType().Name);
                }
            }
            return text.ToString();
        }

        private static string Number(double value)
        {
            return value.ToString("0.######", CultureInfo.InvariantCulture);
        }

        private static string Quote(string text)
        {
            return text == null ? "\"\"" : "\"" + text.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\n", "\\n") + "\"";
        }
    }
}
