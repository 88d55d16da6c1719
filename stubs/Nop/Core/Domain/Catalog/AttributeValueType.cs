// Stand-in for nopCommerce 4.60 (Nop.Core): an attribute value type.
namespace Nop.Core.Domain.Catalog
{
    /// <summary>
    /// Represents an attribute value type
    /// </summary>
    public enum AttributeValueType
    {
        Simple = 0,
        AssociatedToProduct = 10
    }
}
