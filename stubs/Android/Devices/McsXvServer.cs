// Stand-in for the MCS-XV calibrator's web pages (/mcsxvserver/pages/*.cgi) that HttpCommunicator
// calls: a small HttpListener on 127.0.0.1 answering from its own state. Not part of Android.
using System;
using System.Globalization;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace AndroidHost
{
    /// <summary>
    /// Answers getinput.cgi, getoutput.cgi, setoutputvalue.cgi?newOutputValue=, setinputtype.cgi?newInput=
    /// and setoutputtype.cgi?newOutput= with "value|symbol". A type is "General:V", "General:mV" or
    /// "General:mA"; the symbol is the text after the colon.
    /// </summary>
    public class McsXvServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly object _lock = new object();

        public McsXvServer(int port, double input, string inputSymbol, string outputSymbol)
        {
            InputValue = input;
            InputType = "General:" + inputSymbol;
            OutputType = "General:" + outputSymbol;
            _listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        }

        public double InputValue { get; set; }
        public double OutputValue { get; set; }
        public string InputType { get; set; }
        public string OutputType { get; set; }

        public string InputSymbol
        {
            get { return Symbol(InputType); }
        }

        public string OutputSymbol
        {
            get { return Symbol(OutputType); }
        }

        public void Start()
        {
            _listener.Start();
            Task.Run(Serve);
        }

        public void Dispose()
        {
            if (_listener.IsListening)
            {
                _listener.Stop();
            }
            _listener.Close();
        }

        private async Task Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                int status = 200;
                string body;
                lock (_lock)
                {
                    body = Answer(context.Request.Url.AbsolutePath, context.Request.QueryString, ref status);
                }
                var bytes = Encoding.UTF8.GetBytes(body);
                context.Response.StatusCode = status;
                context.Response.ContentType = "text/plain; charset=utf-8";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        private string Answer(string path, System.Collections.Specialized.NameValueCollection query, ref int status)
        {
            switch (path)
            {
                case "/mcsxvserver/pages/getinput.cgi":
                    return Reply(InputValue, InputSymbol);
                case "/mcsxvserver/pages/getoutput.cgi":
                    return Reply(OutputValue, OutputSymbol);
                case "/mcsxvserver/pages/setoutputvalue.cgi":
                    if (!double.TryParse(query["newOutputValue"], NumberStyles.Float, CultureInfo.InvariantCulture, out var value))
                    {
                        status = 400;
                        return "BAD VALUE";
                    }
                    OutputValue = value;
                    return Reply(OutputValue, OutputSymbol);
                case "/mcsxvserver/pages/setinputtype.cgi":
                    InputType = query["newInput"] ?? "";
                    return Reply(InputValue, InputSymbol);
                case "/mcsxvserver/pages/setoutputtype.cgi":
                    OutputType = query["newOutput"] ?? "";
                    return Reply(OutputValue, OutputSymbol);
                default:
                    status = 404;
                    return "NOT FOUND";
            }
        }

        private static string Reply(double value, string symbol)
        {
            return value.ToString(CultureInfo.InvariantCulture) + "|" + symbol;
        }

        private static string Symbol(string type)
        {
            int colon = type.IndexOf(':');
            return colon >= 0 ? type.Substring(colon + 1) : type;
        }
    }
}
