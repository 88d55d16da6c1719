// Stand-in for nopCommerce 4.60 (Nop.Core): a cross-sell product.
namespace Nop.Core.Domain.Catalog
{
    /// <summary>
    /// Represents a cross-sell product
    /// </summary>
    public partial class CrossSellProduct : BaseEntity
    {
        public int ProductId1 { get; set; }
        public int ProductId2 { get; set; }
    }
}
