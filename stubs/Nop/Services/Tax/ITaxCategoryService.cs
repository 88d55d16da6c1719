// Stand-in for nopCommerce 4.60 (Nop.Services): tax category service contract (members the plug-in calls).
using Nop.Core.Domain.Tax;

namespace Nop.Services.Tax
{
    /// <summary>
    /// Tax category service
    /// </summary>
    public partial interface ITaxCategoryService
    {
        /// <summary>Gets all tax categories, ordered by display order</summary>
        Task<IList<TaxCategory>> GetAllTaxCategoriesAsync();
    }
}
