/*
 * Lists each kind of record an import template can target, from products and their mappings to
 * categories, manufacturers and attributes.
 */
namespace MelveVo.Plugin.Feed.ImportManager.Domain
{
    /// <summary>
    /// Represents the kind of entity an import template imports (stored as ImportTemplate.EntityTypeId; 0 means "All" in the filters)
    /// </summary>
    public enum EntityType
    {
        /// <summary>
        /// Values count up from 1 and leave 0 for All: LocalizedProduct is 2 and
        /// LocalizedSpecificationAttributeOption is 31, so inserting or reordering members changes
        /// the meaning of stored ids.
        /// </summary>
        Product = 1,
        LocalizedProduct,
        StoreMappingProduct,
        AclMappingProduct,
        ProductPicture,
        ProductSpecification,
        ProductAttributeValue,
        LocalizedProductAttributeValue,
        ProductAttributeMapping,
        LocalizedProductAttributeMapping,
        ProductAttributeCombination,
        ProductTag,
        TierPrice,
        ProductCategory,
        ProductManufacturer,
        RelatedProduct,
        CrossSellProduct,
        Category,
        LocalizedCategory,
        StoreMappingCategory,
        AclMappingCategory,
        Manufacturer,
        LocalizedManufacturer,
        StoreMappingManufacturer,
        AclMappingManufacturer,
        ProductAttribute,
        LocalizedProductAttribute,
        SpecificationAttribute,
        SpecificationAttributeOption,
        LocalizedSpecificationAttribute,
        LocalizedSpecificationAttributeOption
    }
}
