// Stand-in for nopCommerce 4.60 (Nop.Core): a tax category.
namespace Nop.Core.Domain.Tax
{
    /// <summary>
    /// Represents a tax category
    /// </summary>
    public partial class TaxCategory : BaseEntity
    {
        public string Name { get; set; }
        public int DisplayOrder { get; set; }
    }
}
