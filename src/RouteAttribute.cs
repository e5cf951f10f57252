using System;

namespace TouchKeyBoard
{
    /// <summary>
    /// Marks a public method of a command listener as the handler of one HTTP route. Method is
    /// matched against the request's HTTP method in any case, Path against the URL's path.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class RouteAttribute : Attribute
    {
        public string Method { set; get; }
        public string Path { set; get; }
    }
}
