// Stand-in for nopCommerce 4.60 (Nop.Services): specification attribute service contract (members the plug-in calls).
using Nop.Core;
using Nop.Core.Domain.Catalog;

namespace Nop.Services.Catalog
{
    /// <summary>
    /// Specification attribute service
    /// </summary>
    public partial interface ISpecificationAttributeService
    {
        #region Specification attributes

        /// <summary>Gets a specification attribute</summary>
        Task<SpecificationAttribute> GetSpecificationAttributeByIdAsync(int specificationAttributeId);

        /// <summary>Gets specification attributes, ordered by display order</summary>
        Task<IPagedList<SpecificationAttribute>> GetSpecificationAttributesAsync(int pageIndex = 0, int pageSize = int.MaxValue);

        /// <summary>Inserts a specification attribute</summary>
        Task InsertSpecificationAttributeAsync(SpecificationAttribute specificationAttribute);

        /// <summary>Updates the specification attribute</summary>
        Task UpdateSpecificationAttributeAsync(SpecificationAttribute specificationAttribute);

        #endregion

        #region Specification attribute options

        /// <summary>Gets a specification attribute option</summary>
        Task<SpecificationAttributeOption> GetSpecificationAttributeOptionByIdAsync(int specificationAttributeOption);

        /// <summary>Gets the options of a specification attribute, ordered by display order (a new, mutable list)</summary>
        Task<IList<SpecificationAttributeOption>> GetSpecificationAttributeOptionsBySpecificationAttributeAsync(int specificationAttributeId);

        /// <summary>Inserts a specification attribute option</summary>
        Task InsertSpecificationAttributeOptionAsync(SpecificationAttributeOption specificationAttributeOption);

        /// <summary>Updates the specification attribute option</summary>
        Task UpdateSpecificationAttributeOptionAsync(SpecificationAttributeOption specificationAttributeOption);

        #endregion

        #region Product specification attributes

        /// <summary>Gets product specification attribute mappings (0 / null = no filter)</summary>
        Task<IList<ProductSpecificationAttribute>> GetProductSpecificationAttributesAsync(int productId = 0,
            int specificationAttributeOptionId = 0, bool? allowFiltering = null, bool? showOnProductPage = null);

        /// <summary>Inserts a product specification attribute mapping</summary>
        Task InsertProductSpecificationAttributeAsync(ProductSpecificationAttribute productSpecificationAttribute);

        /// <summary>Updates the product specification attribute mapping</summary>
        Task UpdateProductSpecificationAttributeAsync(ProductSpecificationAttribute productSpecificationAttribute);

        /// <summary>Deletes a product specification attribute mapping</summary>
        Task DeleteProductSpecificationAttributeAsync(ProductSpecificationAttribute productSpecificationAttribute);

        #endregion
    }
}
