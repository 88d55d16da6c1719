// Stand-in for nopCommerce 4.60 (Nop.Core): a discount type.
namespace Nop.Core.Domain.Discounts
{
    /// <summary>
    /// Represents a discount type
    /// </summary>
    public enum DiscountType
    {
        AssignedToOrderTotal = 1,
        AssignedToSkus = 2,
        AssignedToCategories = 5,
        AssignedToManufacturers = 6,
        AssignedToShipping = 10,
        AssignedToOrderSubTotal = 20
    }
}
