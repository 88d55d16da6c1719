// Stand-in for nopCommerce 4.60 (Nop.Core): a delivery date.
namespace Nop.Core.Domain.Shipping
{
    /// <summary>
    /// Represents a delivery date
    /// </summary>
    public partial class DeliveryDate : BaseEntity
    {
        public string Name { get; set; }
        public int DisplayOrder { get; set; }
    }
}
