/*
 * Shows the input selector layout unchanged and returns the tag of the clicked button to the
 * calling activity as the "result" extra.
 */
using Android.App;
using Android.OS;
using Android.Content;
using Android.Widget;
using Android.Support.V7.App;
using Android.Views;
using Android.Runtime;

using ZenleBex.Repos;
using ZenleBex.Models;
using ZenleBex.Activities;

namespace ZenleBex
{
    [Activity(Label = "InputSelector")]
    public class InputSelector : Activity
    {       

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.activity_input_selector);

        }


        /// <summary>
        /// Called by name from layout onClick attributes; views that are not buttons are ignored,
        /// and the activity then stays open.
        /// </summary>
        [Java.Interop.Export("KeyPress")]
        public void KeyPress(View sender)
        {

            if (!(sender is Button))
                return;

            Button btn = sender as Button;
            var id = btn.Tag;

            var result = new Intent(this, typeof(InputSelector));
            result.PutExtra("result", id.ToString());

            SetResult(Result.Ok, result);

            Finish();
        }
    }
}
