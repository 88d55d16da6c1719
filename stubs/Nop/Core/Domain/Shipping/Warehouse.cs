// Stand-in for nopCommerce 4.60 (Nop.Core): a warehouse.
namespace Nop.Core.Domain.Shipping
{
    /// <summary>
    /// Represents a warehouse
    /// </summary>
    public partial class Warehouse : BaseEntity
    {
        public string Name { get; set; }
    }
}
