/*
 * Serves the shared FensorHGSignal over EmbedIO HTTP GET routes. The routes give a liveness reply,
 * the current humidity and temperature with a dot as decimal mark, and a request that stores a new
 * humidity in NewRH.
 */
using EmbedIO;
using EmbedIO.WebApi;
using Newtonsoft.Json;
using System;

namespace ZenleBex
{
    class XVController : WebApiController
    {
        public FensorHGSignal _signal { get; set; }
        public XVController(FensorHGSignal signal)
        {
            _signal = signal;
        }

        [EmbedIO.Routing.Route(EmbedIO.HttpVerbs.Get, "/hg101/alive")]
        public string DoHello()
        {
            return "Hallo";
        }

        [EmbedIO.Routing.Route(EmbedIO.HttpVerbs.Get, "/hg101/rh")]
        public string GetRH()
        {
            return _signal.RH.ToString().Replace(",", ".");
        }
        [EmbedIO.Routing.Route(EmbedIO.HttpVerbs.Get, "/hg101/changerh/{rh}")]

        public string SetRH(string rh)
        {
            try
            {
                // Route text is converted to the current culture's decimal mark before parsing;
                // text that fails to parse returns FALSE and leaves NewRH unchanged.
                _signal.NewRH = double.Parse(NumericHelper.CheckStringForDecimalSeparator(rh));
                return "REQ";

            }
            catch (Exception)
            {

                return "FALSE";
            }

        }

        [EmbedIO.Routing.Route(EmbedIO.HttpVerbs.Get, "/hg101/temp")]
        public string GetTemp()
        {
            return _signal.Temperature.ToString().Replace(",", ".");
        }
    }
}
