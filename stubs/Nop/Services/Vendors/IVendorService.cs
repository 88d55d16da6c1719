// Stand-in for nopCommerce 4.60 (Nop.Services): vendor service contract (members the plug-in calls).
using Nop.Core;
using Nop.Core.Domain.Vendors;

namespace Nop.Services.Vendors
{
    /// <summary>
    /// Vendor service
    /// </summary>
    public partial interface IVendorService
    {
        /// <summary>Gets the non-deleted vendors (active ones unless showHidden) whose name / e-mail contain the given parts, ordered by name</summary>
        Task<IPagedList<Vendor>> GetAllVendorsAsync(string name = "", string email = "", int pageIndex = 0, int pageSize = int.MaxValue, bool showHidden = false);
    }
}
