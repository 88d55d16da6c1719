// Stand-in for nopCommerce 4.60 (Nop.Web): base controller of the admin area.
using System.Text.Json;
using Microsoft.AspNetCore.Mvc;
using Nop.Web.Framework.Controllers;

namespace Nop.Web.Areas.Admin.Controllers
{
    /// <summary>
    /// Base controller of the admin area
    /// </summary>
    [Area("Admin")]
    public abstract partial class BaseAdminController : BaseController
    {
        #region Fields

        //property names as declared (nopCommerce serializes with the default contract resolver), ISO dates
        private static readonly JsonSerializerOptions _serializerOptions = new() { PropertyNamingPolicy = null };

        #endregion

        #region Methods

        /// <summary>
        /// Creates an object that serializes the specified object to JSON.
        /// </summary>
        /// <param name="data">The object to serialize.</param>
        /// <returns>The created object that serializes the specified data to JSON format for the response.</returns>
        public override JsonResult Json(object data)
        {
            return new JsonResult(data, _serializerOptions);
        }

        #endregion
    }
}
