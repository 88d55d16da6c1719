// Stand-in for nopCommerce 4.60 (Nop.Core): a product-product tag mapping.
namespace Nop.Core.Domain.Catalog
{
    /// <summary>
    /// Represents a product-product tag mapping
    /// </summary>
    public partial class ProductProductTagMapping : BaseEntity
    {
        public int ProductId { get; set; }
        public int ProductTagId { get; set; }
    }
}
