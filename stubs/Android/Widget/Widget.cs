// Stands in for Android.Widget (Mono.Android): the widgets the app's code and layouts use, Toast, and
// the spinner's ArrayAdapter.
using System;
using System.Collections;
using System.Collections.Generic;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Views;

namespace Android.Widget
{
    /// <summary>android.widget.TextView: text, font and text colours.</summary>
    public class TextView : View
    {
        private string text = string.Empty;

        public TextView(Context context) : base(context)
        {
        }

        public string Text
        {
            get => text;
            set => text = value ?? string.Empty;
        }

        public ColorStateList TextColors { get; private set; } = new ColorStateList();

        /// <summary>
        /// This stub's body is empty, so the typeface and style are dropped. Android's TextView
        /// switches its font to them.
        /// </summary>
        public void SetTypeface(Typeface tf, TypefaceStyle style)
        {
        }

        public void SetTextColor(ColorStateList colors)
        {
            TextColors = colors;
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
        }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context)
        {
        }
    }

    /// <summary>
    /// android.widget.CompoundButton: a click toggles the checked state, then calls the click listener.
    /// A change raises CheckedChange, then tells the RadioGroup holding the button.
    /// </summary>
    public abstract class CompoundButton : Button
    {
        private bool isChecked;
        private bool broadcasting;

        protected CompoundButton(Context context) : base(context)
        {
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        /// <summary>The RadioGroup's listener, called after the app's.</summary>
        internal Action<CompoundButton, bool> WidgetCheckedChange { get; set; }

        public bool Checked
        {
            get => isChecked;
            set
            {
                if (isChecked == value)
                {
                    return;
                }
                isChecked = value;
                if (broadcasting)
                {
                    return;
                }
                broadcasting = true;
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
                WidgetCheckedChange?.Invoke(this, value);
                broadcasting = false;
            }
        }

        public virtual void Toggle()
        {
            Checked = !Checked;
        }

        public override bool PerformClick()
        {
            Toggle();
            return base.PerformClick();
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked)
            {
                IsChecked = isChecked;
            }

            public bool IsChecked { get; }
        }
    }

    /// <summary>android.widget.RadioButton: a click checks it, and never unchecks it.</summary>
    public class RadioButton : CompoundButton
    {
        public RadioButton(Context context) : base(context)
        {
        }

        public override void Toggle()
        {
            if (!Checked)
            {
                base.Toggle();
            }
        }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context)
        {
        }
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context)
        {
        }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context)
        {
        }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context)
        {
        }
    }

    public class GridLayout : ViewGroup
    {
        public GridLayout(Context context) : base(context)
        {
        }

        public new class LayoutParams : ViewGroup.MarginLayoutParams
        {
            public LayoutParams() : base(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent)
            {
            }
        }
    }

    /// <summary>
    /// android.widget.RadioGroup: keeps its child radio buttons exclusive the way Android does. The
    /// newly checked button's listeners run first; then the group unchecks the one it held.
    /// </summary>
    public class RadioGroup : LinearLayout
    {
        private RadioButton checkedButton;
        private bool protectFromCheckedChange;

        public RadioGroup(Context context) : base(context)
        {
        }

        public override void AddView(View child)
        {
            if (child is RadioButton button)
            {
                if (button.Checked)
                {
                    protectFromCheckedChange = true;
                    SetCheckedStateForCurrent(false);
                    protectFromCheckedChange = false;
                    SetChecked(button);
                }
                button.WidgetCheckedChange = OnChildCheckedChanged;
            }
            base.AddView(child);
        }

        private void OnChildCheckedChanged(CompoundButton button, bool isChecked)
        {
            if (protectFromCheckedChange)
            {
                return;
            }
            protectFromCheckedChange = true;
            SetCheckedStateForCurrent(false);
            protectFromCheckedChange = false;
            SetChecked((RadioButton)button);
        }

        private void SetCheckedStateForCurrent(bool value)
        {
            if (checkedButton != null)
            {
                checkedButton.Checked = value;
            }
        }

        private void SetChecked(RadioButton button)
        {
            checkedButton = button;
        }
    }

    /// <summary>android.widget.AdapterView: a view of an adapter's items.</summary>
    public abstract class AdapterView : ViewGroup
    {
        protected AdapterView(Context context) : base(context)
        {
        }

        public class ItemSelectedEventArgs : EventArgs
        {
        }
    }

    /// <summary>
    /// android.widget.Spinner: shows one item of its adapter. Setting an adapter selects item 0; each new
    /// selection raises ItemSelected once the UI thread is free, as Android's layout pass does.
    /// </summary>
    public class Spinner : AdapterView
    {
        private ArrayAdapter adapter;
        private int selectedPosition = -1;
        private int reportedPosition = -1;

        public Spinner(Context context) : base(context)
        {
        }

        public event EventHandler<ItemSelectedEventArgs> ItemSelected;

        public ArrayAdapter Adapter
        {
            get => adapter;
            set
            {
                adapter = value;
                reportedPosition = -1;
                selectedPosition = adapter != null && adapter.Count > 0 ? 0 : -1;
                PostSelectionCheck();
            }
        }

        public int SelectedItemPosition => selectedPosition;

        public object SelectedItem => selectedPosition < 0 ? null : adapter.GetItem(selectedPosition);

        public void SetSelection(int position)
        {
            if (adapter == null || position < 0 || position >= adapter.Count)
            {
                return;
            }
            selectedPosition = position;
            PostSelectionCheck();
        }

        private void PostSelectionCheck()
        {
            Context.Host.Post(() =>
            {
                if (selectedPosition == reportedPosition)
                {
                    return;
                }
                reportedPosition = selectedPosition;
                if (selectedPosition >= 0)
                {
                    ItemSelected?.Invoke(this, new ItemSelectedEventArgs());
                }
            });
        }
    }

    /// <summary>android.widget.ArrayAdapter: a list of items shown by their ToString().</summary>
    public class ArrayAdapter : Java.Lang.Object
    {
        private readonly IList objects;

        /// <summary>
        /// Context and textViewResourceId are ignored here, and only the list is kept. Android's
        /// ArrayAdapter uses that resource to inflate each item's view.
        /// </summary>
        public ArrayAdapter(Context context, int textViewResourceId, IList objects)
        {
            this.objects = objects;
        }

        public int Count => objects.Count;

        public object GetItem(int position)
        {
            return objects[position];
        }

        /// <summary>
        /// This stub does nothing with the resource. Android's ArrayAdapter uses this layout for
        /// the spinner's drop-down items.
        /// </summary>
        public void SetDropDownViewResource(int resource)
        {
        }
    }

    public class ArrayAdapter<T> : ArrayAdapter
    {
        public ArrayAdapter(Context context, int textViewResourceId, IList<T> objects) : base(context, textViewResourceId, (IList)objects)
        {
        }
    }

    public enum ToastLength
    {
        Long = 1,
    }

    /// <summary>android.widget.Toast: shown by the host among the screen's news.</summary>
    public class Toast : Java.Lang.Object
    {
        private readonly Context context;
        private readonly string text;

        private Toast(Context context, string text)
        {
            this.context = context;
            this.text = text;
        }

        /// <summary>
        /// The duration is ignored in this stub. On Android it sets how long the toast stays up.
        /// </summary>
        public static Toast MakeText(Context context, string text, ToastLength duration)
        {
            return new Toast(context, text);
        }

        public static Toast MakeText(Context context, int resId, ToastLength duration)
        {
            return new Toast(context, context.Resources.GetString(resId));
        }

        public void Show()
        {
            // The text goes to the host in this stub. Android draws the toast as a popup over the
            // screen.
            context.Host.ShowToast(text);
        }
    }
}
