// Stand-in for nopCommerce 4.60 (Nop.Core): a product specification attribute.
using Nop.Core.Domain.Localization;

namespace Nop.Core.Domain.Catalog
{
    /// <summary>
    /// Represents a product specification attribute
    /// </summary>
    public partial class ProductSpecificationAttribute : BaseEntity, ILocalizedEntity
    {
        public int ProductId { get; set; }
        public int AttributeTypeId { get; set; }
        public int SpecificationAttributeOptionId { get; set; }
        public string CustomValue { get; set; }
        public bool AllowFiltering { get; set; }
        public bool ShowOnProductPage { get; set; }
        public int DisplayOrder { get; set; }
        public SpecificationAttributeType AttributeType { get => (SpecificationAttributeType)AttributeTypeId; set => AttributeTypeId = (int)value; }
    }
}
