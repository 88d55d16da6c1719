/*
 * Imports one spreadsheet row into nopCommerce discounts. The row's key is first resolved to an
 * existing Discount by numeric ID or by exact name, according to the template's ProductKey
 * setting. The template's EntityType then decides the action: create or update the discount
 * itself, or attach the found discount to a product, category or manufacturer named in the row's
 * values. Progress text is gathered in a StringBuilder and written to the log only when debug
 * output is on. Services, CheckEntityAsync, UpdatePropertiesAsync and the debug flag come from the
 * InsertEntityAbstract base.
 */
using System.Linq.Expressions;
using System.Text;
using MelveVo.Plugin.Feed.ImportManager.Domain;
using MelveVo.Plugin.Feed.ImportManager.Extentions;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Discounts;
using Nop.Core.Domain.Localization;
using Nop.Core.Infrastructure;
using Nop.Data;
using Nop.Services.Catalog;
using Nop.Services.Localization;
using Nop.Services;

namespace MelveVo.Plugin.Feed.ImportManager.Core;

/// <summary>
/// ImportDiscountService class
/// </summary>
public class ImportDiscountService : InsertEntityAbstract, IImportDiscountService
{
    #region Fields

    /// <summary>
    /// Queried directly for name lookups, since the discount service is used here only to fetch
    /// discounts by ID.
    /// </summary>
    private readonly IRepository<Discount> _discountRepository;

    #endregion Fields

    #region ctor

    /// <summary>
    /// ImportDiscountService's constructor
    /// </summary>
    public ImportDiscountService() : base()
    {
        // The constructor takes no parameters, so the repository is pulled from the engine's
        // service container instead of being injected.
        _discountRepository = EngineContext.Current.Resolve<IRepository<Discount>>();
    }
    #endregion

    #region Methods

    /// <summary>
    /// Returns the matching discount, or null with an empty error when nothing matches. An error
    /// text is returned only when an ID key cannot be parsed as an integer. A blank key, an ID of
    /// 0, or a ProductKey other than Id or Name also gives (null, ""), which callers treat as "not
    /// found" rather than as a failure.
    /// </summary>
    async Task<(Discount Entity, string Error)> GetEntityByKeyAsync(ImportTemplate importTemplate, string productKey)
    {
        var errorMessage = "";
        if (string.IsNullOrWhiteSpace(productKey))
            return (null, errorMessage);

        Discount discount = null;

        switch (importTemplate.ProductKey)
        {
            case ProductKey.Id:
            {
                var idKey = 0;
                // For example, the key "12a" fails to parse and yields "Discount ID was wrong
                // value '12a'".
                if (!int.TryParse(productKey, out idKey))
                {
                    errorMessage = $"Discount ID was wrong value '{productKey}'";
                    return (null, errorMessage);
                }

                // An ID of 0 means no stored row, so the lookup is skipped and the caller sees a
                // missing discount.
                if (idKey == 0)
                    return (null, errorMessage);

                discount = await _discountService.GetDiscountByIdAsync(idKey);

                break;
            }
            case ProductKey.Name:
            {
                // Exact match on Name, translated by the LINQ provider into a database query; only
                // the first match is used if several discounts share a name.
                discount = await _discountRepository.Table.FirstOrDefaultAsync(p => p.Name.Equals(productKey));
                break;
            }
        }

        return (discount, errorMessage);
    }

    /// <summary>
    /// Import Entity and returns status and row error(importTemplate, row) 
    /// </summary>
    /// <param name="importTemplate">ImportTemplate</param>
    /// <param name="row">Template RowItem to import</param>
    /// <returns>Status and error message</returns>
    public virtual async Task<(bool Status, string Error)> ImportEntityAsync(
        ImportTemplate importTemplate,
        RowItem row)
    {
        if (showDebugInfo)
            await LogMessageAsync($"Import Discount, rowKey={row.Key}");

        var sb = new StringBuilder();
        sb.AppendLine($"Import Discount, rowKey={row.Key}");

        var errorMessage = "";

        // A key error stops the row at once and is returned to the caller, before any entity type
        // is handled and before the debug log is written.
        var (discount, error) = await GetEntityByKeyAsync(importTemplate, row.Key);
        if (!string.IsNullOrWhiteSpace(error))
        {
            sb.AppendLine($"Discount -> {error}");

            return (false, error);
        }

        // Stays false unless a branch actually saves something. Skipped rows, such as a missing
        // discount or an existing mapping, therefore report false with an empty error.
        bool result = false;
        switch (importTemplate.EntityType)
        {
            case EntityType.Discount:
            {
                // The base class decides whether this row may create or change the discount, given
                // whether one was found.
                if (!await CheckEntityAsync(importTemplate, discount))
                {
                    sb.AppendLine("Discount -> Not updated");

                    break;
                }

                // When no discount was found, a new one is built here and filled from the row by
                // UpdatePropertiesAsync.
                discount ??= new Discount();
                (result, errorMessage) = await UpdatePropertiesAsync(importTemplate, discount, row);
                if (!string.IsNullOrWhiteSpace(errorMessage))
                {
                    sb.AppendLine($"Discount -> {errorMessage}");

                    break;
                }

                if (!result)
                    break;

                // Id 0 means the discount was created above and not yet stored, so it is inserted.
                // Otherwise the existing record is updated.
                if (discount.Id == 0)
                    await _discountService.InsertDiscountAsync(discount);
                else
                    await _discountService.UpdateDiscountAsync(discount);
                
                break;
            }
            case EntityType.DiscountProduct:
            {
                if (discount == null)
                {
                    sb.AppendLine("Discount not found");
                    break;
                }

                // A discount can only be mapped to products when its type is AssignedToSkus. The
                // category and manufacturer branches apply the same check with their own types.
                if (discount.DiscountType != DiscountType.AssignedToSkus)
                {
                    sb.AppendLine("DiscountProduct -> wrong type");
                    break;
                }

                // The target product is taken from the row's value whose DestinationId is exactly
                // "ProductId".
                var product = row.NewValues.FirstOrDefault(p => p.DestinationId.Equals("ProductId"))?.Value;
                if (string.IsNullOrWhiteSpace(product))
                {
                    sb.AppendLine("Product not specified");
                    break;
                }

                Product productObj = null;

                // A numeric value is tried as a product ID first and then falls back to a SKU
                // lookup. For example, "1001" with no product of ID 1001 is then searched as SKU
                // "1001".
                if (int.TryParse(product, out var productId))
                    productObj = await _productService.GetProductByIdAsync(productId);

                if (productObj == null)
                    productObj = await _productService.GetProductBySkuAsync(product);

                if (productObj == null)
                {
                    sb.AppendLine("Product not found");
                    break;
                }

                // An existing mapping ends the branch without a log line and leaves result false,
                // so repeated rows add no duplicate mapping.
                var discountProductMapping = await _productService.GetDiscountAppliedToProductAsync(productObj.Id, discount.Id);
                if (discountProductMapping != null)
                    break;

                await _productService.InsertDiscountProductMappingAsync(new DiscountProductMapping
                {
                    EntityId = productObj.Id,
                    DiscountId = discount.Id
                });

                result = true;
                sb.AppendLine($"Added Discount (ID = {discount.Id}, Name = {discount.Name}) to Product ID = {productObj.Id}");

                // The product's HasDiscountsApplied flag is set after the mapping is inserted, and
                // the product is saved only when the flag actually changes.
                if (!productObj.HasDiscountsApplied)
                {
                    productObj.HasDiscountsApplied = true;
                    await _productService.UpdateProductAsync(productObj);
                }

                break;
            }
            case EntityType.DiscountCategory:
            {
                if (discount == null)
                {
                    sb.AppendLine("Discount not found");
                    break;
                }

                if (discount.DiscountType != DiscountType.AssignedToCategories)
                {
                    sb.AppendLine("DiscountCategory -> wrong type");
                    break;
                }

                var category = row.NewValues.FirstOrDefault(p => p.DestinationId.Equals("CategoryId"))?.Value;
                if (string.IsNullOrWhiteSpace(category))
                {
                    sb.AppendLine("Category not specified");
                    break;
                }

                Category categoryObj = null;

                // Same ID-then-fallback order as for products, but the fallback here looks the
                // category up by name.
                if (int.TryParse(category, out var categoryId))
                    categoryObj = await _categoryService.GetCategoryByIdAsync(categoryId);

                if (categoryObj == null)
                    categoryObj = await _categoryService.GetCategoryByNameAsync(category);

                if (categoryObj == null)
                {
                    sb.AppendLine($"Category not found");
                    break;
                }

                // An existing discount-category pair is left untouched, and result stays false.
                var discountCategoryMapping = await _categoryService.GetDiscountAppliedToCategoryAsync(categoryObj.Id, discount.Id);
                if (discountCategoryMapping != null)
                    break;

                await _categoryService.InsertDiscountCategoryMappingAsync(new DiscountCategoryMapping
                {
                    EntityId = categoryObj.Id,
                    DiscountId = discount.Id
                });

                result = true;
                sb.AppendLine($"Added Discount (ID = {discount.Id}, Name = {discount.Name}) to Category ID = {categoryObj.Id}");
                break;
            }
            case EntityType.DiscountManufacturer:
            {
                if (discount == null)
                {
                    sb.AppendLine("Discount not found");
                    break;
                }

                if (discount.DiscountType != DiscountType.AssignedToManufacturers)
                {
                    sb.AppendLine("DiscountCategory -> wrong type");
                    break;
                }

                var manufacturer = row.NewValues.FirstOrDefault(p => p.DestinationId.Equals("ManufacturerId"))?.Value;
                if (string.IsNullOrWhiteSpace(manufacturer))
                {
                    sb.AppendLine("Manufacturer not specified");
                    break;
                }

                Manufacturer manufacturerObj = null;

                // A numeric value is tried as a manufacturer ID first, then the text is looked up
                // as a manufacturer name.
                if (int.TryParse(manufacturer, out var manufacturerId))
                    manufacturerObj = await _manufacturerService.GetManufacturerByIdAsync(manufacturerId);

                if (manufacturerObj == null)
                    manufacturerObj = await _manufacturerService.GetManufacturerByNameAsync(manufacturer);

                if (manufacturerObj == null)
                {
                    sb.AppendLine($"Manufacturer not found");
                    break;
                }

                // Prevents a second mapping of the same discount to the same manufacturer.
                var discountManufacturerMapping = await _manufacturerService.GetDiscountAppliedToManufacturerAsync(manufacturerObj.Id, discount.Id);
                if (discountManufacturerMapping != null)
                    break;

                await _manufacturerService.InsertDiscountManufacturerMappingAsync(new DiscountManufacturerMapping
                {
                    EntityId = manufacturerObj.Id,
                    DiscountId = discount.Id
                });

                result = true;
                sb.AppendLine($"Added Discount (ID = {discount.Id}, Name = {discount.Name}) to Manufacturer ID = {manufacturerObj.Id}");
                break;
            }
        }

        sb.AppendLine($"-------------------------");

        // The collected trace, including branch messages and the separator, is only written when
        // debug output is enabled. Otherwise it is discarded.
        if (showDebugInfo)
            await LogMessageAsync(sb.ToString());

        // A non-empty error can only come from UpdatePropertiesAsync in the Discount branch. The
        // mapping branches write their failure reasons only to the debug trace.
        return (result, errorMessage);
    }
    #endregion Methods
}
