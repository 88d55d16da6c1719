// Stand-in for nopCommerce 4.60 (Nop.Services): discount service contract (members the plug-in calls).
using Nop.Core.Domain.Discounts;

namespace Nop.Services.Discounts
{
    /// <summary>
    /// Discount service
    /// </summary>
    public partial interface IDiscountService
    {
        /// <summary>
        /// Gets discounts, ordered by name: unless showHidden only those valid now; filtered by type, coupon code,
        /// name part, start/end dates and active flag when given
        /// </summary>
        Task<IList<Discount>> GetAllDiscountsAsync(DiscountType? discountType = null, string couponCode = null, string discountName = null,
            bool showHidden = false, DateTime? startDateUtc = null, DateTime? endDateUtc = null, bool? isActive = true);
    }
}
