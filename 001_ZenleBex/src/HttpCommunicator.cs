/*
 * Drives a remote device's web pages over HTTP, with URLs built from IP and Port, a Timeout, and
 * fixed credentials. SendRequest issues each GET and returns the body text, or a "FAIL:" message
 * instead of throwing. GetInputValue and GetOutputValue split a reply into a Signal, HasComm tests
 * whether the input read succeeds, and the remaining methods set the output value or the input and
 * output units. One lock serializes the two reads and the set-point change, but SendCommand and
 * the unit changes run outside it.
 */
using ZenleBex.Models;
using System;
using System.IO;
using System.Net;

namespace ZenleBex
{
    public class HttpCommunicator
    {
        const String USER = "admin";
        const String PASS = "<PASSWORD>";

        /// <summary>
        /// Passed to HttpWebRequest.Timeout, so it is in milliseconds.
        /// </summary>
        public int Timeout { get; set; }
        public String IP { get; set; }
        public int Port { get; set; }

        /// <summary>
        /// Shared by GetInputValue, GetOutputValue and ChangeSetPoint so their requests do not
        /// overlap.
        /// </summary>
        private object _lock = new object();

        public bool HasComm()
        {
            // A failed request returns text such as "FAIL:..." without '|', so the parse in
            // GetInputValue throws and yields null, making this false.
            var res = GetInputValue();
            if (res != null)
                return true;
            else
                return false;
        }

        public String SendRequest(string paramName)
        {
            try
            {
                var url = String.Format("http://{0}:{2}/mcsxvserver/pages/{1}", IP, paramName, Port);
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
                req.Timeout = Timeout;
                req.Credentials = new NetworkCredential(USER, PASS);
                using HttpWebResponse res = (HttpWebResponse)req.GetResponse();
                Stream resStream = res.GetResponseStream();

                using StreamReader reader = new StreamReader(resStream);
                var content = reader.ReadToEnd();
                reader.Close();
                res.Close();

                return content;
            }
            catch (System.Exception e)
            {
                // Errors come back as text, so callers must check for the "FAIL:" prefix rather
                // than catch exceptions.
                return "FAIL:" + e.Message;
            }
        }

        public Models.Signal GetInputValue()
        {
            lock (_lock)
            {
                try
                {
                    string file = "getinput.cgi";
                    var resStr = SendRequest(file);

                    // The first two '|'-separated fields become the Signal and any further fields
                    // are ignored. A reply with fewer than two fields throws and ends as null.
                    return new Signal(resStr.Split('|')[0], resStr.Split('|')[1]);
                }
                catch (System.Exception)
                {
                    return null;
                }
            }

        }

        public String SendCommand(string command)
        { 
            try
            {
                // Returns the body or "FAIL:" text from SendRequest, without taking the lock.
                return SendRequest(command);
            }
            catch (System.Exception ex)
            {
                return "FAIL:SendCommand:" + ex.Message;
            }
        }

        public Models.Signal GetOutputValue()
        {
            lock (_lock)
            {
                try
                {
                    string file = "getoutput.cgi";
                    var resStr = SendRequest(file);
                    return new Signal(resStr.Split('|')[0], resStr.Split('|')[1]);
                }
                catch (System.Exception)
                {
                    return null;
                }
            }
        }

        public String ChangeSetPoint(string setPoint)
        {
            lock (_lock)
            {
                try
                {
                    // setPoint is appended as given, so it must already be in the form the page
                    // expects in a query string.
                    string file = "setoutputvalue.cgi?newOutputValue=" + setPoint;
                    return SendRequest(file);
                }
                catch (System.Exception e)
                {
                    return "FAIL:" + e.Message;
                }
            }
        }

        internal void ChangeInputType(int newInput)
        {
            try
            {
                string file = "setinputtype.cgi?newInput=";
                // Codes 0, 1 and 2 select V, mV and mA. Any other code leaves newInput empty, but
                // the request is still sent.
                switch (newInput)
                {
                    case 0:
                        file += "General:V";
                        break;

                    case 1:
                        file += "General:mV";
                        break;

                    case 2:
                        file += "General:mA";
                        break;
                }
                // The reply, including any "FAIL:" text, is discarded.
                SendRequest(file);
            }
            catch (System.Exception)
            {
            }
        }
        /// <summary>
        /// Uses the same 0/1/2 to V/mV/mA mapping as ChangeInputType, sending the result as
        /// newOutput.
        /// </summary>
        internal void ChangeOutputType(int newOutput)
        {
            try
            {
                string file = "setoutputtype.cgi?newOutput=";
                switch (newOutput)
                {
                    case 0:
                        file += "General:V";
                        break;

                    case 1:
                        file += "General:mV";
                        break;

                    case 2:
                        file += "General:mA";
                        break;
                }
                SendRequest(file);
            }
            catch (System.Exception)
            {
            }
        }
    }
}
