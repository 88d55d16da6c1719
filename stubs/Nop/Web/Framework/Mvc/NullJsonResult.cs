// Stand-in for nopCommerce 4.60 (Nop.Web.Framework): JSON result with a null value.
using Microsoft.AspNetCore.Mvc;

namespace Nop.Web.Framework.Mvc
{
    /// <summary>
    /// Null JSON result
    /// </summary>
    public partial class NullJsonResult : JsonResult
    {
        public NullJsonResult() : base(null)
        {
        }
    }
}
