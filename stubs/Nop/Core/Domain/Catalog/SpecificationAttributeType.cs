// Stand-in for nopCommerce 4.60 (Nop.Core): a specification attribute type.
namespace Nop.Core.Domain.Catalog
{
    /// <summary>
    /// Represents a specification attribute type
    /// </summary>
    public enum SpecificationAttributeType
    {
        Option = 0,
        CustomText = 10,
        CustomHtmlText = 20,
        Hyperlink = 30
    }
}
