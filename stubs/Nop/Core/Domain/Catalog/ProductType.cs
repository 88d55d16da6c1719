// Stand-in for nopCommerce 4.60 (Nop.Core): a product type.
namespace Nop.Core.Domain.Catalog
{
    /// <summary>
    /// Represents a product type
    /// </summary>
    public enum ProductType
    {
        SimpleProduct = 5,
        GroupedProduct = 10
    }
}
