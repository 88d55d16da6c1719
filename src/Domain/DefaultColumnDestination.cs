/*
 * Lists the extra targets an import column can be mapped to besides entity properties, from
 * pictures and downloads to categories, attributes and related-product keys.
 */
namespace MelveVo.Plugin.Feed.ImportManager.Domain
{
    /// <summary>
    /// Represents the column destinations offered besides the entity properties (mappings store the member name)
    /// </summary>
    public enum DefaultColumnDestination
    {
        /// <summary>
        /// Members after None take the implicit values 1, 2 and so on, but stored mappings hold the
        /// names, so renaming a member breaks them.
        /// </summary>
        None = 0,
        Picture,
        PictureAltAttribute,
        PictureTitleAttribute,
        PictureDisplayOrder,
        ImageSquaresPicture,
        ParentGroupedProduct,
        DefaultValueSpecificationAttributeAllowFiltering,
        DefaultValueSpecificationAttributeShowOnProductPage,
        Category,
        CustomerRole,
        Manufacturer,
        Vendor,
        Discount,
        Language,
        SeName,
        Download,
        SampleDownload,
        DownloadURL,
        SampleDownloadURL,
        ParentCategory,
        TaxCategory,
        SpecificationAttribute,
        SpecificationAttributeOption,
        ProductAttribute,
        ProductAttributeValue,
        RelatedProductKey,
        CrossSellProductKey
    }
}
