// Stand-in for nopCommerce 4.60 (Nop.Core): discount mapping entities.
namespace Nop.Core.Domain.Discounts
{
    /// <summary>
    /// Represents a discount-to-entity mapping
    /// </summary>
    public abstract partial class DiscountMapping : BaseEntity
    {
        /// <summary>Gets or sets the discount identifier</summary>
        public int DiscountId { get; set; }

        /// <summary>Gets or sets the identifier of the mapped entity</summary>
        public abstract int EntityId { get; set; }
    }

    /// <summary>
    /// Represents a discount-product mapping
    /// </summary>
    public partial class DiscountProductMapping : DiscountMapping
    {
        /// <summary>Gets or sets the product identifier</summary>
        public override int EntityId { get; set; }
    }

    /// <summary>
    /// Represents a discount-manufacturer mapping
    /// </summary>
    public partial class DiscountManufacturerMapping : DiscountMapping
    {
        /// <summary>Gets or sets the manufacturer identifier</summary>
        public override int EntityId { get; set; }
    }

    /// <summary>
    /// Represents a discount-category mapping
    /// </summary>
    public partial class DiscountCategoryMapping : DiscountMapping
    {
        /// <summary>Gets or sets the category identifier</summary>
        public override int EntityId { get; set; }
    }
}
