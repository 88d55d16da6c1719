using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Routing;
using Nop.Web.Framework.Mvc.Routing;

namespace MelveVo.Plugin.Feed.ImportManager.Infrastructure
{
    /// <summary>
    /// Represents the plug-in's public routes
    /// </summary>
    public class RouteProvider : IRouteProvider
    {
        #region Methods

        /// <summary>
        /// Register routes
        /// </summary>
        /// <param name="endpointRouteBuilder">Route builder</param>
        public void RegisterRoutes(IEndpointRouteBuilder endpointRouteBuilder)
        {
            //the import thread posts here to run a template (ImportManagerThread.RunAsync)
            endpointRouteBuilder.MapControllerRoute("MelveVo.ImportManager.RunTask", "importmanagertask/runtask",
                new { controller = "ImportManagerTask", action = "RunTask" });
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets a priority of route provider
        /// </summary>
        public int Priority => 0;

        #endregion
    }
}
