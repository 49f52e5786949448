// Stands in for Android.App.Dialog, AlertDialog (with its Builder), ProgressDialog and
// Android.Content.DialogClickEventArgs (Mono.Android). Shown dialogs are listed by the host; its
// `dialog N` presses button N (1 positive, 2 negative).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;

namespace Android.Content
{
    public class DialogClickEventArgs : EventArgs
    {
    }
}

namespace Android.App
{
    /// <summary>android.app.Dialog: a window over its activity, shown until dismissed.</summary>
    public class Dialog : Java.Lang.Object
    {
        public Dialog(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public bool IsShowing { get; private set; }

        /// <summary>Whether the back key cancels it.</summary>
        internal bool Cancelable { get; private set; } = true;

        internal string Title { get; private set; }

        public void SetTitle(string title)
        {
            Title = title;
        }

        public void SetCancelable(bool flag)
        {
            Cancelable = flag;
        }

        public void Show()
        {
            if (IsShowing)
            {
                return;
            }
            IsShowing = true;
            Context.Host.DialogShown(this);
        }

        public void Dismiss()
        {
            if (!IsShowing)
            {
                return;
            }
            IsShowing = false;
            Context.Host.DialogDismissed(this);
        }

        public void Cancel()
        {
            // Only dismisses here. Android's Cancel also reports the cancel to an
            // OnCancelListener, if one is set, before it dismisses.
            Dismiss();
        }
    }

    /// <summary>android.app.AlertDialog: title, message, an optional view and a positive and a negative button.</summary>
    public class AlertDialog : Dialog
    {
        public const int ButtonPositive = -1;
        public const int ButtonNegative = -2;

        private readonly SortedDictionary<int, (string Text, EventHandler<DialogClickEventArgs> Handler)> buttons =
            new SortedDictionary<int, (string, EventHandler<DialogClickEventArgs>)>();

        protected AlertDialog(Context context) : base(context)
        {
        }

        internal string Message { get; private set; }

        internal View View { get; private set; }

        /// <summary>Button number (1 positive, 2 negative) and text, in that order.</summary>
        internal IEnumerable<(int Number, string Text)> Buttons
        {
            get
            {
                foreach (var which in new[] { ButtonPositive, ButtonNegative })
                {
                    if (buttons.TryGetValue(which, out var button))
                    {
                        yield return (-which, button.Text);
                    }
                }
            }
        }

        public void SetMessage(string message)
        {
            Message = message;
        }

        public void SetView(View view)
        {
            View = view;
        }

        /// <summary>
        /// Ignored here. In Android this sets whether the dialog's background is drawn inverted.
        /// </summary>
        public void SetInverseBackgroundForced(bool forceInverseBackground)
        {
        }

        public void SetButton(string text, EventHandler<DialogClickEventArgs> handler)
        {
            buttons[ButtonPositive] = (text, handler);
        }

        public void SetButton2(string text, EventHandler<DialogClickEventArgs> handler)
        {
            buttons[ButtonNegative] = (text, handler);
        }

        /// <summary>Presses button 1 or 2: runs its handler, then dismisses the dialog, as Android does.</summary>
        internal void Press(int number)
        {
            if (!buttons.TryGetValue(-number, out var button))
            {
                throw new InvalidOperationException("The dialog has no button " + number + ".");
            }
            button.Handler?.Invoke(this, new DialogClickEventArgs());
            Dismiss();
        }

        /// <summary>android.app.AlertDialog.Builder: collects the dialog's parts; Create makes a new dialog of them.</summary>
        public class Builder : Java.Lang.Object
        {
            private readonly Context context;
            private View view;
            private bool cancelable = true;
            private (string Text, EventHandler<DialogClickEventArgs> Handler)? positive;
            private (string Text, EventHandler<DialogClickEventArgs> Handler)? negative;

            public Builder(Context context)
            {
                this.context = context;
            }

            public Builder SetView(View view)
            {
                this.view = view;
                return this;
            }

            public Builder SetCancelable(bool cancelable)
            {
                this.cancelable = cancelable;
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                positive = (text, handler);
                return this;
            }

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                negative = (text, handler);
                return this;
            }

            public AlertDialog Create()
            {
                var dialog = new AlertDialog(context);
                dialog.SetView(view);
                dialog.SetCancelable(cancelable);
                if (positive.HasValue)
                {
                    dialog.SetButton(positive.Value.Text, positive.Value.Handler);
                }
                if (negative.HasValue)
                {
                    dialog.SetButton2(negative.Value.Text, negative.Value.Handler);
                }
                return dialog;
            }
        }
    }

    /// <summary>android.app.ProgressDialog: a message over the screen, without buttons.</summary>
    public class ProgressDialog : AlertDialog
    {
        public ProgressDialog(Context context) : base(context)
        {
        }
    }
}
