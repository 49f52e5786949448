/*
 * Shows a layout of buttons and, when one is tapped, returns its Tag as the string extra "result"
 * with Result.Ok and closes.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Java.Interop;

namespace ZenleBex.Activities
{
	[Activity(Label = "OutputSelectorActivity")]
	public class OutputSelectorActivity : Activity
	{
		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			SetContentView(Resource.Layout.OutputSelectorLayout);

		}


		/// <summary>
		/// Export exposes this method to Java as KeyPress so a view's onClick attribute can call
		/// it; views that are not buttons are ignored.
		/// </summary>
		[Export("KeyPress")]
		public void  KeyPress(View sender)
		{
			if (sender is Button)
			{
				Button pressedButton = sender as Button;
				var buttonIntValue = pressedButton.Tag;

				Intent intent = new Intent(this, typeof(OutputSelectorActivity));
				intent.PutExtra("result", buttonIntValue.ToString());

				SetResult(Result.Ok, intent);
				Finish();
			}
		}
	}
}
