/*
 * Fills two text fields, max Y and min Y, from a separate keypad screen. Tapping either field
 * records it in requested and starts NumKeyPadActivity for a result, and the returned "result"
 * string is written into that field. The tapped field's view ID is saved with the screen state and
 * looked up again in OnCreate, so a result that arrives after the screen is recreated still lands
 * in the right field.
 */
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using Android.Content;
using Android.Views;
using System;

namespace ZenleBex.Activities
{
    [Activity(Label = "ChartConfigActivity")]
    public class ChartConfigActivity : Activity
    {

        private TextView maxYTxt;

        private TextView minYTxt;

        /// <summary>
        /// The field whose tap started the pending keypad request, which OnActivityResult fills.
        /// </summary>
        private TextView requested;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.config);



            // Initializing variables 
            maxYTxt = FindViewById<TextView>(Resource.Id.maxYTxt);
            minYTxt = FindViewById<TextView>(Resource.Id.minYTxt);

            maxYTxt.Click += MaxYTxt_Click;
            // Both fields share one handler; the sender tells them apart.
            minYTxt.Click += MaxYTxt_Click;

            // A screen recreated while the keypad was open (e.g. rotated) gets the tapped field
            // back from the saved state, so the keypad's result still has a field to fill.
            if (savedInstanceState != null)
            {
                requested = FindViewById<TextView>(savedInstanceState.GetInt("requested"));
            }
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            if (requested != null)
            {
                // Only the view ID is stored; OnCreate resolves it back to the TextView after
                // recreation.
                outState.PutInt("requested", requested.Id);
            }
        }

        private void MaxYTxt_Click(object sender, EventArgs e)
        {
            requested = sender as TextView;
            // OnActivityResult checks for this request code, 666.
            StartActivityForResult(typeof(NumKeyPadActivity), 666);
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // A cancelled keypad or any other request code leaves the field unchanged.
            if (requestCode == 666 && resultCode == Result.Ok)
            {
                requested.Text = data.GetStringExtra("result");
            }    
        }




    }
}
