// Stand-in for EmbedIO's web-API module, controllers and route attributes: a controller is made per
// request, the method whose [Route] matches is called with the route's {name} parameters, and its
// return value is the response body, serialized as JSON.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using EmbedIO.Routing;

namespace EmbedIO.Routing
{
    /// <summary>Binds a controller method to a verb and a route such as "/hg101/changerh/{rh}".</summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class RouteAttribute : Attribute
    {
        public RouteAttribute(HttpVerbs verb, string route)
        {
            Verb = verb;
            Route = route;
        }

        public HttpVerbs Verb { get; }
        public string Route { get; }
    }
}

namespace EmbedIO.WebApi
{
    /// <summary>Base of a web-API controller.</summary>
    public abstract class WebApiController
    {
    }

    public class WebApiModule
    {
        private readonly string _baseRoute;
        private readonly List<(HttpVerbs Verb, string[] Segments, MethodInfo Method, Func<WebApiController> Factory)> _routes =
            new List<(HttpVerbs, string[], MethodInfo, Func<WebApiController>)>();

        public WebApiModule(string baseRoute)
        {
            _baseRoute = baseRoute.TrimEnd('/');
        }

        /// <summary>Registers the routed methods of T; factory makes the controller for each request.</summary>
        public WebApiModule WithController<T>(Func<T> factory)
            where T : WebApiController
        {
            foreach (var method in typeof(T).GetMethods(BindingFlags.Public | BindingFlags.Instance))
            {
                foreach (var route in method.GetCustomAttributes<RouteAttribute>())
                {
                    var segments = (_baseRoute + "/" + route.Route.TrimStart('/')).Split('/', StringSplitOptions.RemoveEmptyEntries);
                    _routes.Add((route.Verb, segments, method, () => factory()));
                }
            }
            return this;
        }

        /// <summary>Calls the first route matching the request; false when none does.</summary>
        internal bool TryHandle(string httpMethod, string path, out object result)
        {
            var parts = path.Split('/', StringSplitOptions.RemoveEmptyEntries);
            foreach (var route in _routes)
            {
                if (!string.Equals(route.Verb.ToString(), httpMethod, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                var values = Match(route.Segments, parts);
                if (values == null)
                {
                    continue;
                }
                var parameters = route.Method.GetParameters();
                var args = new object[parameters.Length];
                for (int i = 0; i < parameters.Length; i++)
                {
                    values.TryGetValue(parameters[i].Name, out var text);
                    args[i] = parameters[i].ParameterType == typeof(string)
                        ? text
                        : Convert.ChangeType(text, parameters[i].ParameterType, CultureInfo.InvariantCulture);
                }
                try
                {
                    result = route.Method.Invoke(route.Factory(), args);
                }
                catch (TargetInvocationException e)
                {
                    throw e.InnerException;
                }
                return true;
            }
            result = null;
            return false;
        }

        /// <summary>The {name} values when every segment matches, else null.</summary>
        private static Dictionary<string, string> Match(string[] segments, string[] parts)
        {
            if (segments.Length != parts.Length)
            {
                return null;
            }
            var values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < segments.Length; i++)
            {
                var part = Uri.UnescapeDataString(parts[i]);
                if (segments[i].StartsWith("{") && segments[i].EndsWith("}"))
                {
                    values[segments[i].Substring(1, segments[i].Length - 2)] = part;
                }
                else if (segments[i] != part)
                {
                    return null;
                }
            }
            return values;
        }
    }
}
