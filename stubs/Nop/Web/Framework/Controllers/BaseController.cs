// Stand-in for nopCommerce 4.60 (Nop.Web.Framework): base controller (no views: access denied is a plain 403).
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Nop.Core.Infrastructure;
using Nop.Services.Localization;

namespace Nop.Web.Framework.Controllers
{
    /// <summary>
    /// Base controller
    /// </summary>
    public abstract partial class BaseController : Controller
    {
        #region Fields

        /// <summary>
        /// English text of the "Admin.AccessDenied.Description" resource
        /// </summary>
        protected const string ACCESS_DENIED_TEXT = "You do not have permission to perform the selected operation.";

        #endregion

        #region Methods

        /// <summary>
        /// Access denied view (the stand-in has no views: a 403 response with nopCommerce's text)
        /// </summary>
        /// <returns>Access denied result</returns>
        protected virtual IActionResult AccessDeniedView()
        {
            return new ContentResult
            {
                StatusCode = StatusCodes.Status403Forbidden,
                ContentType = "text/plain; charset=utf-8",
                Content = ACCESS_DENIED_TEXT
            };
        }

        /// <summary>
        /// Access denied JSON data for DataTables
        /// </summary>
        /// <returns>
        /// A task that represents the asynchronous operation
        /// The task result contains the error JSON data
        /// </returns>
        protected async Task<JsonResult> AccessDeniedDataTablesJson()
        {
            var localizationService = EngineContext.Current.Resolve<ILocalizationService>();
            var text = await localizationService.GetResourceAsync("Admin.AccessDenied.Description");

            //a missing resource comes back as its key
            if (string.IsNullOrEmpty(text) || text.Equals("Admin.AccessDenied.Description", StringComparison.InvariantCultureIgnoreCase))
                text = ACCESS_DENIED_TEXT;

            return ErrorJson(text);
        }

        /// <summary>
        /// Error's JSON data
        /// </summary>
        /// <param name="error">Error text</param>
        /// <returns>Error's JSON data</returns>
        protected JsonResult ErrorJson(string error)
        {
            return Json(new { error });
        }

        #endregion
    }
}
