// Stand-in for nopCommerce 4.60 (Nop.Web.Framework): action selector on posted form keys.
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.Abstractions;
using Microsoft.AspNetCore.Mvc.ActionConstraints;
using Microsoft.AspNetCore.Routing;

namespace Nop.Web.Framework.Controllers
{
    /// <summary>
    /// Attribute to validate whether a certain form name (or value) was submitted
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public sealed class FormValueRequiredAttribute : ActionMethodSelectorAttribute
    {
        #region Fields

        private readonly string[] _submitButtonNames;

        #endregion

        #region Ctor

        /// <summary>
        /// Create instance of the filter attribute
        /// </summary>
        /// <param name="submitButtonNames">The submit button names (the action is chosen when one of them is a posted form key)</param>
        public FormValueRequiredAttribute(params string[] submitButtonNames)
        {
            _submitButtonNames = submitButtonNames;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Determines whether the action selection is valid for the specified route context
        /// </summary>
        /// <param name="routeContext">The route context</param>
        /// <param name="action">Information about the action</param>
        /// <returns>True if the action selection is valid for the specified context; otherwise false</returns>
        public override bool IsValidForRequest(RouteContext routeContext, ActionDescriptor action)
        {
            var request = routeContext.HttpContext.Request;
            if (!HttpMethods.IsPost(request.Method) || !request.HasFormContentType)
                return false;

            var keys = request.Form.Keys;

            return _submitButtonNames.Any(buttonName =>
                keys.Any(key => key.Equals(buttonName, StringComparison.InvariantCultureIgnoreCase)));
        }

        #endregion
    }
}
