using System;
using System.Net;
using System.Reflection;
using System.Threading;

namespace TouchKeyBoard
{
    /// <summary>
    /// Serves the HTTP control API on http://localhost:{Port}/. Each request goes to the public
    /// method of CommandListener whose [Route] matches its HTTP method and path; no match is a
    /// 404. Requests are served one at a time on a background thread.
    /// </summary>
    public class HttpCommander : IExternalCommander
    {
        private HttpListener _listener = null;

        public int Port { set; get; }

        public IExternalCommandEvent CommandListener { get; set; } = new HttpCommanderController();

        /// <summary>
        /// false when the port cannot be listened on; the reason is logged.
        /// </summary>
        public bool Start()
        {
            try
            {
                _listener = new HttpListener();
                _listener.Prefixes.Add($"http://localhost:{Port}/");
                _listener.Start();
            }
            catch (Exception ex)
            {
                LoggerInstance.Logger.Error($"HttpCommander cannot listen on port {Port}", ex);
                return false;
            }

            Thread thread = new Thread(Serve) { IsBackground = true };
            thread.Start();
            return true;
        }

        public void Stop()
        {
            _listener?.Close();
        }

        private void Serve()
        {
            HttpListener listener = _listener;
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    // Stop closed the listener.
                    return;
                }
                HandleRequest(context);
            }
        }

        private void HandleRequest(HttpListenerContext context)
        {
            MethodInfo handler = FindRoute(context.Request.HttpMethod, context.Request.Url.AbsolutePath);
            if (handler == null)
            {
                context.Response.StatusCode = (int)HttpStatusCode.NotFound;
                context.Response.Close();
                return;
            }

            try
            {
                handler.Invoke(CommandListener, new object[] { context });
            }
            catch (Exception ex)
            {
                // A subscriber that throws leaves the request without a reply.
                LoggerInstance.Logger.Error($"Request {context.Request.HttpMethod} {context.Request.Url} failed", ex);
                try
                {
                    context.Response.StatusCode = (int)HttpStatusCode.InternalServerError;
                    context.Response.Close();
                }
                catch (InvalidOperationException)
                {
                    // The handler had already sent its reply.
                }
            }
        }

        private MethodInfo FindRoute(string httpMethod, string path)
        {
            foreach (MethodInfo method in CommandListener.GetType().GetMethods())
            {
                RouteAttribute route = method.GetCustomAttribute<RouteAttribute>();
                if (route != null && string.Equals(route.Method, httpMethod, StringComparison.OrdinalIgnoreCase) && route.Path == path)
                {
                    return method;
                }
            }
            return null;
        }
    }
}
