// Stand-in for Microsoft.AspNet.WebApi.Cors, which no registry serves. Only the members that the program calls:
// once EnableCors is called, a response to a request with an Origin header gets Access-Control-Allow-Origin
// from the [EnableCors] of the controller that served it. Preflight requests are not answered.
using System.Linq;
using System.Web.Http.Cors;
using System.Web.Http.Filters;

namespace System.Web.Http
{
    public static class CorsHttpConfigurationExtensions
    {
        public static void EnableCors(this HttpConfiguration httpConfiguration)
        {
            httpConfiguration.Properties[typeof(EnableCorsAttribute)] = true;
        }
    }
}

namespace System.Web.Http.Cors
{
    public sealed class EnableCorsAttribute : ActionFilterAttribute
    {
        private readonly string[] origins;

        public EnableCorsAttribute(string origins, string headers, string methods)
        {
            this.origins = origins.Split(',').Select(o => o.Trim()).ToArray();
        }

        public override void OnActionExecuted(HttpActionExecutedContext context)
        {
            var request = context.Request;
            if (context.Response == null || !context.ActionContext.ControllerContext.Configuration.Properties.ContainsKey(typeof(EnableCorsAttribute))
                || !request.Headers.Contains("Origin"))
            {
                return;
            }

            string origin = request.Headers.GetValues("Origin").First();
            if (origins.Contains("*"))
            {
                context.Response.Headers.Add("Access-Control-Allow-Origin", "*");
            }
            else if (origins.Contains(origin))
            {
                context.Response.Headers.Add("Access-Control-Allow-Origin", origin);
            }
        }
    }
}
