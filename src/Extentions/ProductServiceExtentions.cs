using Nop.Core.Domain.Catalog;
using Nop.Core.Infrastructure;
using Nop.Data;
using Nop.Services.Catalog;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MelveVo.Plugin.Feed.ImportManager.Extentions
{
    /// <summary>
    /// Extentions methodss for ProductService
    /// </summary>
    public static class ProductServiceExtentions
    {
        /// <summary>
        /// Returns products searched by GTIN
        /// </summary>
        /// <param name="productService">Product service</param>
        /// <param name="gtin">GTIN</param>
        /// <returns></returns>
        public static async Task<IList<Product>> GetProductsByGtinAsync(this IProductService productService, string gtin)
        {
            IRepository<Product> productRepository = EngineContext.Current.Resolve<IRepository<Product>>();
            // Returns every non-deleted product with exactly this GTIN. The list is empty when
            // none match, and callers must handle more than one match. Queries go straight to the
            // repository, so the service parameter only provides extension syntax.
            return await productRepository.Table.Where(product => product.Gtin == gtin && !product.Deleted).ToListAsync();
        }

        /// <summary>
        /// Returns products searched by Product Manufacturer Part Number
        /// </summary>
        /// <param name="productService">Product service</param>
        /// <param name="mpn">Product Manufacturer Part Number</param>
        /// <returns></returns>
        public static async Task<IList<Product>> GetProductsByManufacturerPartNumberAsync(this IProductService productService, string mpn)
        {
            IRepository<Product> productRepository = EngineContext.Current.Resolve<IRepository<Product>>();
            // Same rules as the GTIN lookup: exact match, deleted products excluded, and zero or
            // several results possible.
            return await productRepository.Table.Where(product => product.ManufacturerPartNumber == mpn && !product.Deleted).ToListAsync();
        }

        /// <summary>
        /// Returns products searched by name
        /// </summary>
        /// <param name="productService">Product service</param>
        /// <param name="name">Product name</param>
        /// <returns></returns>
        public static async Task<IList<Product>> GetProductsByNameAsync(this IProductService productService, string name)
        {
            IRepository<Product> productRepository = EngineContext.Current.Resolve<IRepository<Product>>();
            // Exact name match only, with no trimming or case folding here. Several products may
            // share a name, so callers get them all.
            return await productRepository.Table.Where(product => product.Name == name && !product.Deleted).ToListAsync();
        }
    }
}
