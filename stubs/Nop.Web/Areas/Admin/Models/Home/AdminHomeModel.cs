// Stand-in for nopCommerce 4.60's web host (Nop.Web): the admin home page's model (menu and system warnings).
using System.Collections.Generic;
using Nop.Web.Areas.Admin.Models.Common;
using Nop.Web.Framework.Menu;

namespace Nop.Web.Areas.Admin.Models.Home
{
    /// <summary>
    /// Represents the admin home page
    /// </summary>
    public partial record AdminHomeModel
    {
        /// <summary>
        /// Gets or sets the root of the admin menu
        /// </summary>
        public SiteMapNode RootNode { get; set; }

        /// <summary>
        /// Gets or sets the system warnings
        /// </summary>
        public IList<SystemWarningModel> SystemWarnings { get; set; }
    }
}
