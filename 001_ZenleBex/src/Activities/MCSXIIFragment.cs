using System;
using System.Threading;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using ZenleBex.Models;
using ZenleBex.Repos;
using Velsarix.Calibrators.Comm;

namespace ZenleBex.Activities
{
    /// <summary>
    /// Fragment with the MCS-XII's live input, for SuperVActivity: it connects over Bluetooth,
    /// selects the start-up input of MCSXIIActivity, polls the input once a second and keeps the
    /// last readings for IDataGetter.
    /// </summary>
    [Obsolete]
    public class MCSXIIFragment : Fragment, IDataGetter
    {
        TextView _inputTxt, inputUnit, inputDescTxt;
        Thread updateThread;

        private object readLocker = new object();
        BluetoothCommDriver bt;
        InputRange currentInputRange;
        private View rootView;
        private bool _isReading;
        private int errCnt;
        private float inputValue;
        private float outputValue;
        /// <summary>
        /// Cleared when no Bluetooth connection is made, so OnActivityCreated skips the views that
        /// exist only in the normal layout.
        /// </summary>
        private bool connected = true;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            bt = new BluetoothCommDriver();
            Configuration conf = Configuration.GetConfiguration();
            if (!(bt.GetBluetoothConn(conf.McsXIIBluetoothName)))
            {
                connected = false;
                return inflater.Inflate(Resource.Layout.NoBtFoundErrorLayout, container, false);
            }
            return inflater.Inflate(Resource.Layout.mcsxii_fragment, container, false);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            rootView = view;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            if (connected == false) { return; }

            _inputTxt = rootView.FindViewById<TextView>(Resource.Id.input_txt);
            inputUnit = rootView.FindViewById<TextView>(Resource.Id.inputMeasureUnit);
            inputDescTxt = rootView.FindViewById<TextView>(Resource.Id.inputDescTxt);

            currentInputRange = MCSXIIInputRepo.GetInputRanges()[0];
            try
            {
                bt.ChangeInputType(currentInputRange.Code);
                // The output is only read, once, with the start-up output's decimal places.
                outputValue = bt.GetOutputValue(MCSXIIOutputRepo.GetOutputRanges()[0].DecimalPlaces);
            }
            catch (Exception)
            {
                Toast.MakeText(Context, Resource.String.error_while_comm, ToastLength.Long).Show();
                OnDestroy();
                return;
            }
            inputDescTxt.Text = currentInputRange.Name;
            inputUnit.Text = currentInputRange.Symbol;

            StartUpdater();
        }

        /// <summary>
        /// Stops the loop and waits for the polling thread before closing the socket, so no read
        /// runs on a closed link.
        /// </summary>
        public override void OnDestroy()
        {
            _isReading = false;
            try
            {
                if (updateThread != null)
                    updateThread.Join(2000);
            }
            catch (Exception) { }
            try
            {
                if (bt != null)
                {
                    bt.Destroy();
                }
            }
            catch (Exception) { }
            base.OnDestroy();
        }

        private void StartUpdater()
        {
            _isReading = true;
            updateThread = new Thread(() =>
            {
                // Device reads happen here under readLocker; view updates are posted to the UI
                // thread.
                while (_isReading)
                {
                    float inputvalue = 0;
                    bool failed = false;
                    lock (readLocker)
                    {
                        try
                        {
                            inputvalue = bt.GetInputValue();
                            // float.MinValue is the driver's failed-read marker: the loop retries
                            // after half a second without showing anything.
                            if (inputvalue == float.MinValue)
                            {
                                errCnt++;
                                Thread.Sleep(500);
                                continue;
                            }
                            inputValue = inputvalue;
                        }
                        catch (Exception)
                        {
                            // Any exception stops polling; the UI callback shows the error once.
                            failed = true;
                            _isReading = false;
                        }
                    }
                    errCnt = 0;

                    Activity.RunOnUiThread(() =>
                    {
                        if (failed)
                        {
                            Toast.MakeText(Context, Resource.String.error_while_comm, ToastLength.Long).Show();
                            return;
                        }
                        _inputTxt.Text = NumericHelper.ForceDecimalAsDot(inputvalue.ToString("F" + currentInputRange.DecimalPlaces.ToString()));
                        inputUnit.Text = currentInputRange.Symbol;
                    });
                    Thread.Sleep(1000);
                }
            });
            updateThread.Start();
        }

        /// <summary>
        /// IDataGetter accessors return the last readings, written by the polling thread.
        /// </summary>
        public float GetInputValue()
        {
            return inputValue;
        }

        public float GetOutputValue()
        {
            return outputValue;
        }
    }
}
