/*
 * Numeric keypad screen that builds a value in valueLbl from button presses and returns it to the
 * caller. Layout buttons call KeyPress, which dispatches on the button's text: a leading digit
 * goes to the mantissa, while C, ".", ENTER, BKSP and "+/-" go to SpecialKeyPressed. ENTER sends
 * the text back as the "result" extra with Result.Ok, but only when it parses as a float. In
 * password mode, digits show as '*' and the real digits build up in _pass.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Support.V7.App;
using Xamarin.Essentials;

using OxyPlot.Xamarin.Android;
using ZenleBex;
using System.Timers;
using System.Linq;
using Android.Icu.Text;
using Android.Icu.Util;
using Java.Lang;
using System.Runtime.CompilerServices;
using Exception = System.Exception;

namespace ZenleBex
{
    [Activity(Label = "NumKeyPadActivity", Theme = "@style/Theme.AppCompat.Light.NoActionBar.FullScreen")]
    public class NumKeyPadActivity : Activity
    {
        string exponent = string.Empty;
        string _pass = string.Empty;

        public string SelectedValue { get; set; }
        public string ValueAsString { get; set; }
        public bool Canceled { get; set; }
        public float MaxValue { get; set; }
        public float MinValue { get; set; }

        public string FormatString { get; set; }

        string valueLblAnt = string.Empty;

        int MAX_CHAR = 12;

        TextView valueLbl;
        private bool _isPassword;

        private event EventHandler<EventArgs> ExpModeExit;

        private object _target;
        private bool _expMode;
        private bool _isSerialNumber;
        private bool _firstTime;

        /// <summary>
        /// Every assignment raises ExpModeExit, whether or not the value changes. While it is true,
        /// KeyUpEvent ignores all keys.
        /// </summary>
        private bool ExponentMode
        {
            get
            {
                return _expMode;
            }
            set
            {
                _expMode = value;
                ExpModeExit(this, EventArgs.Empty);
            }
        }

        private bool IsEmptyValue()
        {
            if (valueLbl.Text.Length < 1) { return true; }
            return false;
        }

        /// <summary>
        /// Exported under the Java name KeyPress so buttons in the layout can name it as their
        /// click handler. Views that are not Buttons are ignored.
        /// </summary>
        [Java.Interop.Export("KeyPress")]
        public void KeyPress(View sender)
        {
            if (sender is Android.Widget.Button)
            {
                var btn = sender as Button;

                KeyUpEvent(btn.Text);
            }
        }

        /// <summary>
        /// In password mode each digit added one '*' and one character of _pass, so both lose their
        /// last character together.
        /// </summary>
        private void BackspacePressed()
        {
            if (IsEmptyValue()) { return; }
            if (_isPassword)
            {
                _pass = _pass.Remove(_pass.Length - 1, 1);
            }
            valueLbl.Text = valueLbl.Text.Remove(valueLbl.Text.Length - 1, 1);
        }

        /// <summary>
        /// Toggles a leading minus sign: "12" becomes "-12", then "12" again. An empty display is
        /// left alone.
        /// </summary>
        private void MinusPressed()
        {
            if (IsEmptyValue()) { return; }
            if (valueLbl.Text[0] == '-')
            {
                valueLbl.Text = valueLbl.Text.Remove(0, 1);
            }
            else { valueLbl.Text = valueLbl.Text.Insert(0, "-"); }
        }

        private void KeyUpEvent(string pressed)
        {
            if (!ExponentMode)
            {
                MantissaValue(pressed);
            }
        }

        /// <summary>
        /// Only the first character is tested, so multi-letter labels such as ENTER and BKSP fall
        /// through to SpecialKeyPressed.
        /// </summary>
        private void MantissaValue(string pressed)
        {
            if (char.IsNumber(pressed, 0))
            {
                if (_firstTime)
                {
                    _firstTime = false;
                    ClearText();
                }
                AddNumberToMantissa(pressed);
                return;
            }
            SpecialKeyPressed(pressed);
        }

        /// <summary>
        /// Prevents leading zeros. A lone "0" is replaced by the digit, so "0" then 5 gives "5"
        /// while "0" then 0 stays "0". Any other text gets the digit appended, so "-" then 5 gives
        /// "-5".
        /// </summary>
        private void CheckFirstDecimal(string digit)
        {
            if ((valueLbl.Text.Length == 1) && (valueLbl.Text[0] == '0'))
            {
                valueLbl.Text = digit != "0" ? valueLbl.Text = digit : "0";
            }
            else
            {
                valueLbl.Text += digit;
            }
        }

        private void EnterPressed()
        {
            if (!_isPassword && !_isSerialNumber)
            {
                // Normalised to the current culture so float.TryParse parses it; a display that
                // holds no number (empty or a lone "-") leaves ENTER doing nothing.
                ValueAsString = NumericHelper.CheckStringForDecimalSeparator(valueLbl.Text);

                if (!float.TryParse(ValueAsString, out var number)) { return; }

                // SelectedValue keeps a copy formatted with FormatString, but the intent carries
                // ValueAsString, the normalised text.
                SelectedValue = number.ToString(FormatString);

                var resultIntent = new Android.Content.Intent(this, typeof(NumKeyPadActivity));

                resultIntent.PutExtra("result", ValueAsString);

                SetResult(Android.App.Result.Ok, resultIntent);

                Finish();
            }
        }

        /// <summary>
        /// Labels are matched case-insensitively, except "." and "+/-". An unknown label does
        /// nothing, and "+/-" is ignored in password mode.
        /// </summary>
        private void SpecialKeyPressed(string pressed)
        {
            if (pressed.ToUpper().Equals("C"))
            {
                ClearText();
                return;
            }

            if (pressed.Equals("."))
            {
                ChangeDecimal();
                return;
            }

            if (pressed.ToUpper().Equals("ENTER"))
            {
                EnterPressed();
                return;
            }

            if (pressed.ToUpper().Equals("BKSP"))
            {
                BackspacePressed();
                return;
            }

            if (pressed.Equals("+/-") && (!_isPassword))
            {
                MinusPressed();
                return;
            }
        }

        /// <summary>
        /// A second decimal point is refused unless in serial-number mode, where repeated points
        /// are appended. With _firstTime set, the display is cleared to "0" first, giving "0.".
        /// </summary>
        private void ChangeDecimal()
        {
            if (!_isSerialNumber && valueLbl.Text.Contains(".") && !_firstTime) { return; }

            if (!_isSerialNumber && _firstTime)
            {
                _firstTime = false;
                ClearText();
            }

            valueLbl.Text += ".";
        }

        /// <summary>
        /// While the display has at most one character and no password is being typed, digits go
        /// through CheckFirstDecimal to avoid a leading zero; after that they are simply appended.
        /// </summary>
        private void AddNumberToMantissa(string digit)
        {
            if ((valueLbl.Text.Length <= 1) && (!_isPassword))
            {
                CheckFirstDecimal(digit);
            }
            else
            {
                if (!_isPassword)
                {
                    valueLbl.Text += digit;
                }
                else
                {
                    _pass += digit;
                    valueLbl.Text += "*";
                }

            }
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.activity_numkeypad);

            valueLbl = FindViewById<TextView>(Resource.Id.valueLbl);

            // Uses ClearText to give the display its cleared value before any key is pressed.
            ClearText();

            int width = Resources.DisplayMetrics.WidthPixels;

            int size = width / 4;

        }

        /// <summary>
        /// The cleared value is "0" for numbers, so the first digit replaces it through
        /// CheckFirstDecimal. For passwords it is empty, so nothing is shown.
        /// </summary>
        private void ClearText()
        {
            if (!_isPassword)
            {
                valueLbl.Text = "0";
            }
            else
            {
                valueLbl.Text = string.Empty;
            }
        }
    }
}
