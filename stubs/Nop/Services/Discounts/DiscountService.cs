// Stand-in for nopCommerce 4.60 (Nop.Services): discount service over the in-memory repository.
using Nop.Core.Domain.Discounts;
using Nop.Data;

namespace Nop.Services.Discounts
{
    /// <summary>
    /// Discount service
    /// </summary>
    public partial class DiscountService : IDiscountService
    {
        #region Fields

        private readonly IRepository<Discount> _discountRepository;

        #endregion

        #region Ctor

        public DiscountService(IRepository<Discount> discountRepository)
        {
            _discountRepository = discountRepository;
        }

        #endregion

        #region Methods

        public virtual async Task<IList<Discount>> GetAllDiscountsAsync(DiscountType? discountType = null, string couponCode = null, string discountName = null,
            bool showHidden = false, DateTime? startDateUtc = null, DateTime? endDateUtc = null, bool? isActive = true)
        {
            var now = DateTime.UtcNow;

            // Each call runs every filter in one repository query with no cache, while nopCommerce
            // caches the discount list.
            return await _discountRepository.GetAllAsync(query =>
            {
                if (!showHidden)
                    query = query.Where(d => (!d.StartDateUtc.HasValue || d.StartDateUtc <= now) && (!d.EndDateUtc.HasValue || d.EndDateUtc >= now));
                if (!string.IsNullOrEmpty(couponCode))
                    query = query.Where(d => d.CouponCode == couponCode);
                if (!string.IsNullOrEmpty(discountName))
                    query = query.Where(d => d.Name.Contains(discountName));
                if (discountType.HasValue)
                    query = query.Where(d => d.DiscountTypeId == (int)discountType.Value);
                if (isActive.HasValue)
                    query = query.Where(d => d.IsActive == isActive.Value);
                if (startDateUtc.HasValue)
                    query = query.Where(d => !d.StartDateUtc.HasValue || d.StartDateUtc >= startDateUtc.Value);
                if (endDateUtc.HasValue)
                    query = query.Where(d => !d.EndDateUtc.HasValue || d.EndDateUtc <= endDateUtc.Value);

                return query.OrderBy(d => d.Name).ThenBy(d => d.Id);
            });
        }

        #endregion
    }
}
