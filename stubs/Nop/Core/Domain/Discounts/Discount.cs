// Stand-in for nopCommerce 4.60 (Nop.Core): a discount.
namespace Nop.Core.Domain.Discounts
{
    /// <summary>
    /// Represents a discount
    /// </summary>
    public partial class Discount : BaseEntity
    {
        /// <summary>
        /// Unlike nopCommerce's Discount, this stub has no amount or percentage properties.
        /// </summary>
        public string Name { get; set; }
        public int DiscountTypeId { get; set; }
        public string CouponCode { get; set; }
        public DateTime? StartDateUtc { get; set; }
        public DateTime? EndDateUtc { get; set; }
        public bool IsActive { get; set; }
        public DiscountType DiscountType { get => (DiscountType)DiscountTypeId; set => DiscountTypeId = (int)value; }
    }
}
