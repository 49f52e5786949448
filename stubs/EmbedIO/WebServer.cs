// Stand-in for the EmbedIO web server (WebServer, its options, HttpVerbs) on the framework's
// HttpListener: just what the app's web API (XVController) and the activity hosting it need.
using System;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using EmbedIO.WebApi;

namespace EmbedIO
{
    public enum HttpVerbs
    {
        Get,
    }

    /// <summary>How the listener is made; the framework's HttpListener here.</summary>
    public enum HttpListenerMode
    {
        EmbedIO,
    }

    public class WebServerOptions
    {
        public string UrlPrefix { get; private set; }

        public WebServerOptions WithUrlPrefix(string urlPrefix)
        {
            UrlPrefix = urlPrefix;
            return this;
        }

        public WebServerOptions WithMode(HttpListenerMode mode)
        {
            return this;
        }
    }

    /// <summary>Serves its web-API modules at one URL prefix, one request at a time.</summary>
    public class WebServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private WebApiModule _module;

        public WebServer(Action<WebServerOptions> configure)
        {
            var options = new WebServerOptions();
            configure(options);
            _listener.Prefixes.Add(options.UrlPrefix.EndsWith("/") ? options.UrlPrefix : options.UrlPrefix + "/");
        }

        /// <summary>Adds a web-API module whose routes are relative to baseRoute.</summary>
        public WebServer WithWebApi(string baseRoute, Action<WebApiModule> configure)
        {
            _module = new WebApiModule(baseRoute);
            configure(_module);
            return this;
        }

        /// <summary>
        /// Starts listening at once; the task ends when the server is disposed or cancelled, or faults
        /// when the listener cannot start (a busy port).
        /// </summary>
        public Task RunAsync(CancellationToken cancellationToken = default)
        {
            try
            {
                _listener.Start();
            }
            catch (Exception e)
            {
                return Task.FromException(e);
            }
            cancellationToken.Register(Dispose);
            return Serve();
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
                int status = 404;
                string body = "";
                string contentType = "text/plain; charset=utf-8";
                try
                {
                    if (_module != null && _module.TryHandle(context.Request.HttpMethod, context.Request.Url.AbsolutePath, out var result))
                    {
                        // As EmbedIO's default response serializer: the return value as JSON.
                        status = 200;
                        body = JsonSerializer.Serialize(result);
                        contentType = "application/json; charset=utf-8";
                    }
                }
                catch (Exception e)
                {
                    status = 500;
                    body = e.Message;
                }
                var bytes = Encoding.UTF8.GetBytes(body);
                context.Response.StatusCode = status;
                context.Response.ContentType = contentType;
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }
    }
}
