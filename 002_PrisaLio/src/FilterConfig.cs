/*
 * Makes every MVC action's unhandled exceptions go through HandleErrorAttribute.
 */
using System.Web;
using System.Web.Mvc;

namespace PrisaLio
{
    public class FilterConfig
    {
        public static void RegisterGlobalFilters(GlobalFilterCollection filters)
        {
            filters.Add(new HandleErrorAttribute());
        }
    }
}
