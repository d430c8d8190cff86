/*
 * Maps MVC URLs as controller/action/id, and an empty path goes to Home/Login.
 */
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;

namespace PrisaLio
{
    public class RouteConfig
    {
        public static void RegisterRoutes(RouteCollection routes)
        {
            // Keeps .axd handler requests out of MVC routing.
            routes.IgnoreRoute("{resource}.axd/{*pathInfo}");

            routes.MapRoute(
                name: "Default",
                url: "{controller}/{action}/{id}",
                defaults: new { controller = "Home", action = "Login", id = UrlParameter.Optional }
            );

        }
    }
}
