/*
 * Imports one feed row at a time into the nopCommerce catalog. Rows are matched to products by
 * SKU, GTIN or manufacturer part number, as the template's ProductKey selects. ImportEntityAsync
 * finds the target product through GetEntityAsync, then switches on the template's EntityType. It
 * either updates the product itself or one kind of record attached to it: localized values, store
 * and ACL mappings, pictures, specifications, attribute mappings, values and combinations, tags,
 * tier prices, category and manufacturer links, and related and cross-sell products. The private
 * Remove helpers clear old data when the template asks, and record each product id in per-run
 * lists, so clearing happens once per product rather than once per row. ClearVariables empties
 * those lists and must run before a new import pass. The method returns whether anything was
 * written, plus any collected error text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Threading.Tasks;
using MelveVo.Plugin.Feed.ImportManager.Domain;
using MelveVo.Plugin.Feed.ImportManager.Services;
using Microsoft.AspNetCore.Http;
using Nop.Core;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Discounts;
using Nop.Core.Domain.Media;
using Nop.Core.Domain.Orders;
using Nop.Core.Domain.Shipping;
using Nop.Core.Domain.Tax;
using Nop.Core.Domain.Vendors;
using Nop.Core.Infrastructure;
using Nop.Services.Catalog;
using Nop.Services.Common;
using Nop.Services.Directory;
using Nop.Services.Media;
using Nop.Services.Security;
using Nop.Services.Seo;
using Nop.Services.Shipping.Date;
using Nop.Services.Tax;
using Nop.Services.Vendors;

namespace MelveVo.Plugin.Feed.ImportManager.Core
{
    /// <summary>
    /// Import Product service
    /// </summary>
    public class ImportProductService : InsertEntityAbstract, IImportProductService, IImportEntityService
    {
        #region Fields
        /// <summary>
        /// Builds and searches the attributes XML that identifies an attribute combination; it is
        /// used only by the ProductAttributeCombination branch, to add each value to the XML and to
        /// find an existing combination with the same selection.
        /// </summary>
        private readonly IProductAttributeParser _productAttributeParser;
        /// <summary>
        /// Supplies the full list of tax categories, which is searched by name when the row's
        /// TaxCategoryId or TaxCategory cell is not a number.
        /// </summary>
        private readonly ITaxCategoryService _taxCategoryService;
        /// <summary>
        /// Supplies the full list of delivery dates, which is searched by name when the
        /// DeliveryDateId cell is not a number.
        /// </summary>
        private readonly IDateRangeService _dateRangeService;
        /// <summary>
        /// Searches vendors by name when the VendorId or Vendor cell is not a number; the results
        /// are then narrowed to an exact, case-insensitive name match.
        /// </summary>
        private readonly IVendorService _vendorService;

        /// <summary>
        /// Ids of products whose tier prices were already cleared in this run. Consider a feed with
        /// three tier price rows for one product: the first row deletes the old prices, and the
        /// next two see the id here and only insert, so all three new prices survive.
        /// </summary>
        private IList<int> deletedTierPrices = new List<int>();
        /// <summary>
        /// Ids of products whose specification links were all deleted under
        /// RemoveProductSpecifications in this run. Later specification rows for the same product
        /// then add to the list instead of wiping the links the earlier rows created.
        /// </summary>
        private IList<int> deletedProductSpecifications = new List<int>();
        /// <summary>
        /// Maps a product id to the ids of the specification attributes whose links were already
        /// removed for it under RemoveProductSpecificationOptions. Keying on both ids lets each
        /// attribute of a product be cleared once, independently of the product's other attributes.
        /// </summary>
        private IDictionary<int, List<int>> deletedProductSpecificationOptions = new Dictionary<int, List<int>>();
        /// <summary>
        /// Ids of products whose attribute mappings were all deleted under RemoveProductAttributes
        /// in this run, so later attribute value rows for the same product keep what earlier rows
        /// built.
        /// </summary>
        private IList<int> deletedProductAttributes = new List<int>();
        /// <summary>
        /// Ids of products whose attribute combinations were all deleted under RemoveOldValues in
        /// the combination branch during this run.
        /// </summary>
        private IList<int> deletedProductAttributeCombinations = new List<int>();
        /// <summary>
        /// Maps a product id to the ids of the product attributes whose values were already deleted
        /// for it, so values imported by earlier rows for the same attribute survive the later
        /// rows.
        /// </summary>
        private IDictionary<int, List<int>> deletedProductAttributeValues = new Dictionary<int, List<int>>();
        /// <summary>
        /// Ids of products whose old pictures RemovePicturesAsync has already removed in this run;
        /// a second new picture for the same product therefore does not delete the first one.
        /// </summary>
        private IList<int> deletedPictures = new List<int>();
        /// <summary>
        /// Ids of pictures that ImportPictureAsync reported as already existing in this run.
        /// RemovePicturesAsync skips these, so a picture the feed mentions again is not deleted
        /// along with the old ones.
        /// </summary>
        private IList<int> keptPictures = new List<int>();
        /// <summary>
        /// Ids of products whose category mappings RemoveCategoriesAsync has cleared in this run.
        /// </summary>
        private IList<int> deletedCategories = new List<int>();
        /// <summary>
        /// Ids of products whose manufacturer mappings RemoveManufacturersAsync has cleared in this
        /// run.
        /// </summary>
        private IList<int> deletedManufacturers = new List<int>();
        /// <summary>
        /// Product ids checked and filled by RemoveRelatedProductsAsync,
        /// RemoveCrossSellProductsAsync and RemoveTagsAsync alike; all three consult this single
        /// list before deleting anything.
        /// </summary>
        private IList<int> oldValuesRemovedProductIds = new List<int>();
        #endregion

        #region Ctor

        /// <summary>
        /// Contructor
        /// </summary>
        /// <param name="productAttributeParser">Product attribute parser</param>
        /// <param name="taxCategoryService">Tax category service</param>
        public ImportProductService(IProductAttributeParser productAttributeParser,
            ITaxCategoryService taxCategoryService,
            IDateRangeService dateRangeService,
            IVendorService vendorService)
        {
            // Only these four services are stored here. The other services used in this class,
            // such as _productService, _pictureService and _categoryService, come from
            // InsertEntityAbstract.
            this._productAttributeParser = productAttributeParser;
            this._taxCategoryService = taxCategoryService;
            this._dateRangeService = dateRangeService;
            this._vendorService = vendorService;
        }
        #endregion

        #region Utilities
        /// <summary>
        /// Builds an unsaved mapping of the attribute to the product, with a drop-down list as its
        /// control type. Every caller inserts the mapping afterwards; the ProductAttributeMapping
        /// branch may first overwrite its properties from the row.
        /// </summary>
        private ProductAttributeMapping InitProductAttributeMapping(ProductAttribute productAttribute, Product product)
        {
            return new ProductAttributeMapping()
            {
                ProductAttributeId = productAttribute.Id,
                ProductId = product.Id,
                AttributeControlType = Nop.Core.Domain.Catalog.AttributeControlType.DropdownList
            };
        }

        /// <summary>
        /// Creates and inserts a value under the mapping for the given text. A predefined value of
        /// the attribute can match the text; the == comparison is exact and case-sensitive. On a
        /// match, the value copies that value's price and weight adjustments, cost, pre-selection
        /// and order, plus its localized names. Without a match, the value gets only the name and
        /// the mapping id. For example, a predefined "Red" with PriceAdjustment 2 yields a new
        /// "Red" with PriceAdjustment 2, while "red" finds no match and yields a plain value.
        /// </summary>
        private async Task<ProductAttributeValue> InitProductAttributeValue(ProductAttributeMapping productAttributeMapping, string value)
        {
            var predefinedValue = (await _productAttributeService.GetPredefinedProductAttributeValuesAsync(productAttributeMapping.ProductAttributeId)).FirstOrDefault(v => v.Name == value);
            if (predefinedValue != null)
            {
                var predefinedValuepav = new ProductAttributeValue
                {
                    ProductAttributeMappingId = productAttributeMapping.Id,
                    AttributeValueType = Nop.Core.Domain.Catalog.AttributeValueType.Simple,
                    Name = predefinedValue.Name,
                    PriceAdjustment = predefinedValue.PriceAdjustment,
                    PriceAdjustmentUsePercentage = predefinedValue.PriceAdjustmentUsePercentage,
                    WeightAdjustment = predefinedValue.WeightAdjustment,
                    Cost = predefinedValue.Cost,
                    IsPreSelected = predefinedValue.IsPreSelected,
                    DisplayOrder = predefinedValue.DisplayOrder
                };
                // The value is inserted before its localized names are saved, so it already has an
                // Id that the localized records can refer to.
                await _productAttributeService.InsertProductAttributeValueAsync(predefinedValuepav);

                // Passing true includes hidden languages, so localized names are copied for every
                // language that has one.
                var languages = await _languageService.GetAllLanguagesAsync(true);
                foreach (var lang in languages)
                {
                    var localeValue = await _importLocalizedEntityService.ReadLocalizedValueAsync(lang.Id, predefinedValue.Id, nameof(PredefinedProductAttributeValue), nameof(PredefinedProductAttributeValue.Name));
                    // Languages with no localized name on the predefined value are skipped, rather
                    // than saved as empty text.
                    if (!string.IsNullOrEmpty(localeValue))
                        await _importLocalizedEntityService.SaveLocalizedValueAsync(predefinedValuepav, x => x.Name, await _importLocalizedEntityService.ReadLocalizedValueAsync(lang.Id, predefinedValue.Id, nameof(PredefinedProductAttributeValue), nameof(PredefinedProductAttributeValue.Name)), lang.Id);
                }
                return predefinedValuepav;
            }

            // No predefined value matched, so the value carries only the row text and the mapping
            // id; every other property keeps the entity's defaults until UpdatePropertiesAsync or
            // later steps change it.
            var pav = new ProductAttributeValue() { ProductAttributeMappingId = productAttributeMapping.Id, Name = value };
            await _productAttributeService.InsertProductAttributeValueAsync(pav);

            return pav;
        }

        /// <summary>
        /// Copies every predefined value of the attribute into the mapping, together with each
        /// language's localized name. It is called only from the ProductAttributeMapping branch,
        /// right after a new mapping is inserted, so it never adds to a mapping that already had
        /// values. An attribute without predefined values leaves the new mapping empty.
        /// </summary>
        private async Task FillAttributeValuesByDefaultAsync(ProductAttributeMapping productAttributeMapping)
        {
            var languages = await _languageService.GetAllLanguagesAsync(true);

            foreach (var predefinedValue in await _productAttributeService.GetPredefinedProductAttributeValuesAsync(productAttributeMapping.ProductAttributeId))
            {
                // The predefined value's type is not copied; the new value is always Simple, while
                // price, weight, cost, pre-selection and order are taken over unchanged.
                var pav = new ProductAttributeValue
                {
                    ProductAttributeMappingId = productAttributeMapping.Id,
                    AttributeValueType = Nop.Core.Domain.Catalog.AttributeValueType.Simple,
                    Name = predefinedValue.Name,
                    PriceAdjustment = predefinedValue.PriceAdjustment,
                    PriceAdjustmentUsePercentage = predefinedValue.PriceAdjustmentUsePercentage,
                    WeightAdjustment = predefinedValue.WeightAdjustment,
                    Cost = predefinedValue.Cost,
                    IsPreSelected = predefinedValue.IsPreSelected,
                    DisplayOrder = predefinedValue.DisplayOrder
                };
                await _productAttributeService.InsertProductAttributeValueAsync(pav);

                foreach (var lang in languages)
                {
                    var name = await _importLocalizedEntityService.ReadLocalizedValueAsync(lang.Id, predefinedValue.Id, nameof(PredefinedProductAttributeValue), nameof(PredefinedProductAttributeValue.Name));
                    // A localized name is written only for languages that have one; empty names on
                    // the predefined value are not copied.
                    if (!string.IsNullOrEmpty(name))
                    {
                        var localeValue = await _importLocalizedEntityService.ReadLocalizedValueAsync(lang.Id, predefinedValue.Id, nameof(PredefinedProductAttributeValue), nameof(PredefinedProductAttributeValue.Name));
                        if (!String.IsNullOrEmpty(localeValue))
                            await this._importLocalizedEntityService.SaveLocalizedValueAsync(pav, productAttributeValue => productAttributeValue.Name, localeValue, lang.Id);
                    }
                }
            }
        }

        /// <summary>
        /// Deletes all of the product's category mappings the first time it is called for that
        /// product in this run; passing true includes hidden categories. Later calls for the same
        /// product only log. This lets several rows add categories to one product without each row
        /// erasing the mappings the previous rows created.
        /// </summary>
        private async Task RemoveCategoriesAsync(Product product, StringBuilder debug)
        {
            if (!deletedCategories.Any(p => p == product.Id))
            {
                var productCategories = await _categoryService.GetProductCategoriesByProductIdAsync(product.Id, true);
                foreach (var pc in productCategories)
                    await _categoryService.DeleteProductCategoryAsync(pc);
                // The product is recorded after the deletions, so the next row for this product
                // keeps the mappings that this row and earlier rows add.
                deletedCategories.Add(product.Id);
            }
            // The message is logged even when nothing was deleted because the removal already
            // happened earlier in the run.
            debug.AppendLine("    old category mappings were removed.");
        }

        /// <summary>
        /// Same once-per-product pattern as RemoveCategoriesAsync, applied to manufacturer mappings
        /// (hidden ones included) and tracked in deletedManufacturers.
        /// </summary>
        private async Task RemoveManufacturersAsync(Product product, StringBuilder debug)
        {
            if (!deletedManufacturers.Any(p => p == product.Id))
            {
                var productManufacturers = await _manufacturerService.GetProductManufacturersByProductIdAsync(product.Id, true);
                foreach (var pm in productManufacturers)
                    await _manufacturerService.DeleteProductManufacturerAsync(pm);
                deletedManufacturers.Add(product.Id);
            }
            debug.AppendLine("    old manufacturer mappings were removed.");
        }

        /// <summary>
        /// Deletes the related-product links in which this product is the first product
        /// (ProductId1), including hidden ones, once per product per run, as recorded in
        /// oldValuesRemovedProductIds.
        /// </summary>
        private async Task RemoveRelatedProductsAsync(Product product, StringBuilder debug)
        {
            if (!oldValuesRemovedProductIds.Any(p => p == product.Id))
            {
                var relatedProducts = await _productService.GetRelatedProductsByProductId1Async(product.Id, true);
                foreach (var relatedProduct in relatedProducts)
                    await _productService.DeleteRelatedProductAsync(relatedProduct);
                oldValuesRemovedProductIds.Add(product.Id);
            }
            debug.AppendLine("    old Related Products were removed.");
        }

        /// <summary>
        /// Deletes the cross-sell links in which this product is the first product, once per
        /// product per run. It uses the same oldValuesRemovedProductIds list as
        /// RemoveRelatedProductsAsync and RemoveTagsAsync.
        /// </summary>
        private async Task RemoveCrossSellProductsAsync(Product product, StringBuilder debug)
        {
            if (!oldValuesRemovedProductIds.Any(p => p == product.Id))
            {
                var crossSellProducts = await _productService.GetCrossSellProductsByProductId1Async(product.Id, true);
                foreach (var crossSellProduct in crossSellProducts)
                    await _productService.DeleteCrossSellProductAsync(crossSellProduct);
                oldValuesRemovedProductIds.Add(product.Id);
            }
            debug.AppendLine("    old Cross-Sell Products were removed.");
        }

        /// <summary>
        /// Removes the product's links to discounts of type AssignedToSkus, checking each such
        /// discount one at a time, once per product per run as tracked in deletedDiscounts. It
        /// returns true when at least one link was deleted. The caller then recalculates
        /// HasDiscountsApplied, even if no new discount ends up being linked.
        /// </summary>
        private async Task<bool> RemoveDiscountsAsync(Product product, StringBuilder debug)
        {
            var updateDiscount = false;
            if (!deletedDiscounts.Any(p => p == product.Id))
            {
                var discounts = await GetDiscountsAsync(DiscountType.AssignedToSkus);
                foreach (var discount in discounts)
                {
                    // A null result means this discount was never applied to the product, so there
                    // is nothing to delete and the flag stays as it was.
                    var discountProductMapping = await _productService.GetDiscountAppliedToProductAsync(product.Id, discount.Id);
                    if (discountProductMapping != null)
                    {
                        await _productService.DeleteDiscountProductMappingAsync(discountProductMapping);
                        updateDiscount = true;
                    }
                }
                deletedDiscounts.Add(product.Id);
            }
            debug.AppendLine("    old discount mappings were removed.");
            return updateDiscount;
        }

        /// <summary>
        /// Deletes every tag mapping of the product through a repository resolved from
        /// EngineContext at call time, then saves the product. Runs once per product per run.
        /// </summary>
        private async Task RemoveTagsAsync(Product product, StringBuilder debug)
        {
            if (!oldValuesRemovedProductIds.Any(p => p == product.Id))
            {
                var productTagMappingRepository = EngineContext.Current.Resolve<Nop.Data.IRepository<ProductProductTagMapping>>();
                // The matching mappings are materialized with ToList and passed to DeleteAsync as
                // one batch.
                await productTagMappingRepository.DeleteAsync(productTagMappingRepository.Table.Where(m => m.ProductId == product.Id).ToList());
                await _productService.UpdateProductAsync(product);
                oldValuesRemovedProductIds.Add(product.Id);
            }
            debug.AppendLine("    old tag mappings were removed.");
        }

        /// <summary>
        /// Deletes the product's picture links and the picture records themselves, once per product
        /// per run. Pictures listed in keptPictures stay linked. A link whose picture record can no
        /// longer be loaded is still deleted.
        /// </summary>
        private async Task RemovePicturesAsync(Product product, StringBuilder debug)
        {
            if (!deletedPictures.Any(p => p == product.Id))
            {
                var productPictures = await _productService.GetProductPicturesByProductIdAsync(product.Id);
                foreach (var pp in productPictures)
                {
                    // Kept pictures are ones the current feed refers to again; deleting them here
                    // would remove a picture that ImportPictureAsync has just matched.
                    if (keptPictures.Contains(pp.PictureId))
                        continue;
                    var pictureId = pp.PictureId;
                    await _productService.DeleteProductPictureAsync(pp);
                    var picture = await _pictureService.GetPictureByIdAsync(pictureId);
                    if (picture != null)
                        await _pictureService.DeletePictureAsync(picture);
                }
                deletedPictures.Add(product.Id);
            }
            debug.AppendLine("    old pictures were removed.");
        }

        /// <summary>
        /// Imports one picture reference for a product and links it. A blank reference returns
        /// (null, "", 0) without calling ImportPictureAsync; otherwise the picture, error text and
        /// existing-picture id from ImportPictureAsync are passed back. Only a newly created
        /// picture gets a ProductPicture link here. An existing picture is left as it is linked;
        /// the ProductPicture branch adjusts its order.
        /// </summary>
        private async Task<(Picture, string errorMessage, int existingPictureId)> ImportProductPictureAsync(ImportTemplate importTemplate, RowItem row, string itemName, Product product, StringBuilder debug, string pictures)
        {
            if (string.IsNullOrWhiteSpace(pictures))
               return (null, "", 0);

            var (picture, errorMessage, existingPictureId) = await ImportPictureAsync(importTemplate, row, itemName, product.Id, 0, pictures);
            // The existing picture's id is added to keptPictures before any removal below, so
            // RemovePicturesAsync cannot delete a picture the feed still uses.
            if (existingPictureId > 0)
                keptPictures.Add(existingPictureId);
            if (picture != null)
            {
                // Old pictures are cleared only when a new picture was actually created and the
                // template asks for it. A failed or empty import therefore leaves the current
                // pictures in place. Attribute value and combination rows add pictures without
                // ever clearing.
                if ((importTemplate.EntityType == EntityType.Product || importTemplate.EntityType == EntityType.ProductPicture) && importTemplate.RemovePictures)
                    await RemovePicturesAsync(product, debug);
                var displayOrderInt = 0;
                // Picture rows read the order from DisplayOrder; all other rows read it from
                // PictureDisplayOrder. A missing or unparsable value leaves the order at 0. For
                // example, "3" gives 3 and "abc" gives 0, because TryParse sets the out value to 0
                // on failure.
                if (importTemplate.EntityType == EntityType.ProductPicture)
                {
                    var displayOrder = row.NewValues.FirstOrDefault(p => p.DestinationId.Equals("DisplayOrder"));
                    if (displayOrder != null && !string.IsNullOrWhiteSpace(displayOrder.Value))
                    {
                        int.TryParse(displayOrder.Value, out displayOrderInt);
                    }
                }
                else
                {
                    var displayOrder = row.NewValues.FirstOrDefault(p => p.DestinationId.Equals("PictureDisplayOrder"));
                    if (displayOrder != null && !string.IsNullOrWhiteSpace(displayOrder.Value))
                    {
                        int.TryParse(displayOrder.Value, out displayOrderInt);
                    }
                }
                await _productService.InsertProductPictureAsync(new ProductPicture
                {
                    PictureId = picture.Id,
                    ProductId = product.Id,
                    DisplayOrder = displayOrderInt
                });
            }
            return (picture, errorMessage, existingPictureId);
        }

        /// <summary>
        /// Finds the product for a key value under the template's ProductKey. A blank key returns
        /// no product and no error, which the Product branch treats as a new product. Matches are
        /// narrowed by the template's manufacturer, vendor and warehouse ids, each only when it is
        /// above 0. The first remaining product is returned. A soft-deleted match is restored by
        /// setting Deleted to false and saving it.
        /// </summary>
        private async Task<(Product, string errorMessage)> GetEntityAsync(ImportTemplate importTemplate, string valueKey)
        {
            if (string.IsNullOrWhiteSpace(valueKey))
                return (null, "");

            if (showDebugInfo)
                await LogMessageAsync($"ImportProductService. GetEntity. valueKey={valueKey}, key={importTemplate.ProductKey}");

            // GetProductsAsync may return several products for one key value. Its error text is
            // returned to the caller even when products were found; ImportEntityAsync treats any
            // such text as fatal for the row.
            var (products, errorMessage) = await GetProductsAsync(importTemplate.ProductKey, valueKey);

            if (showDebugInfo)
                await LogMessageAsync($"ImportProductService. GetEntity. (Check conditions) valueKey={valueKey}, products.Count()={products?.Count()}");

            if (products != null && products?.Count() != 0 && products != null)
            {
                if (products.Any())
                {
                    // Drops products that are not mapped to the template's manufacturer. For
                    // example, key "A1" matches products 5 and 9, and the template has
                    // ManufacturerId 3. Only product 9 is mapped to manufacturer 3, so product 5
                    // is removed and product 9 is what remains.
                    if (importTemplate.ManufacturerId > 0)
                    {
                        foreach (var pmId in await _manufacturerService.GetProductManufacturerIdsAsync(products.Select(p => p.Id).Distinct().ToArray()))
                        {
                            if (!pmId.Value.Contains(importTemplate.ManufacturerId))
                            {
                                var product2 = products.FirstOrDefault(p => p.Id == pmId.Key);
                                if (product2 != null)
                                    products.Remove(product2);
                            }
                        }
                    }
                    // The vendor and warehouse filters run after the manufacturer filter and can
                    // leave an empty list, in which case no product is returned and the row is
                    // handled as if nothing matched.
                    if (importTemplate.VendorId > 0)
                        products = products.Where(p => p.VendorId == importTemplate.VendorId).ToList();
                    if (importTemplate.WarehouseId > 0)
                        products = products.Where(p => p.WarehouseId == importTemplate.WarehouseId).ToList();
                }

                if (showDebugInfo)
                    await LogMessageAsync($"ImportProductService. GetEntity. (After Check conditions) valueKey={valueKey}, products.Count()={products.Count()}");

                // When several products still match, the first one in the list is used and the
                // others are ignored.
                var product = products.FirstOrDefault();

                // A soft-deleted product is revived and saved at once, before any of the row's
                // values are applied.
                if (product != null && product.Deleted)
                {
                    product.Deleted = false;
                    await _productService.UpdateProductAsync(product);
                }
                return (product, errorMessage);
            }

            return (null, errorMessage);
        }

        /// <summary>
        /// Turns the text of a specification cell into options of the given attribute. A single
        /// name is matched against option names ignoring case, then as an option id. If neither
        /// matches and AddNewSpecificationOption is set, a new option is inserted; otherwise the
        /// list stays empty. Text containing "|" is split into names only when allowMultipleValues
        /// is true; otherwise it returns an empty list. Blank text returns an empty list without
        /// any lookup.
        /// </summary>
        private async Task<IList<SpecificationAttributeOption>> GetSpecificationAttributeOptionsAsync(ImportTemplate importTemplate, SpecificationAttribute specificationAttribute, bool allowMultipleValues, string optionName)
        {
            var saos = new List<SpecificationAttributeOption>();
            if (string.IsNullOrWhiteSpace(optionName))
                return saos;

            if (!optionName.Contains('|'))
            {
                var sao = (await GetSpecificationAttributeOptionsAsync(specificationAttribute.Id)).FirstOrDefault(s => s.Name.Equals(optionName, StringComparison.InvariantCultureIgnoreCase));
                if (sao != null)
                {
                    saos.Add(sao);
                    return saos;
                }
                // Name lookup comes first, so an option literally named "12" wins over the option
                // whose Id is 12.
                int saoId;
                if (int.TryParse(optionName, out saoId))
                {
                    sao = (await GetSpecificationAttributeOptionsAsync(specificationAttribute.Id)).FirstOrDefault(s => s.Id == saoId);
                    if (sao != null)
                    {
                        saos.Add(sao);
                        return saos;
                    }
                }

                // New options are created only when the template allows it. The inserted option is
                // also appended to the specificationAttributeOptions entry for this attribute,
                // keeping that collection in step with the database for later lookups in the run.
                if (importTemplate.AddNewSpecificationOption)
                {
                    sao = new SpecificationAttributeOption() { Name = optionName, SpecificationAttributeId = specificationAttribute.Id };
                    await _specificationAttributeService.InsertSpecificationAttributeOptionAsync(sao);
                    specificationAttributeOptions[specificationAttribute.Id].Add(sao);
                    saos.Add(sao);
                }

                return saos;
            }

            // With allowMultipleValues false, text containing "|" falls through to the final
            // return with an empty list.
            if (allowMultipleValues)
            {
                // Empty pieces are dropped, and each piece is trimmed before matching. For
                // example, "Red| Blue ||Green" is handled as Red, Blue and Green; each is looked
                // up by name, then by id, and then created if the template allows.
                var options = optionName.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var opname in options)
                {
                    var sao = (await GetSpecificationAttributeOptionsAsync(specificationAttribute.Id)).FirstOrDefault(s => s.Name.Equals(opname.Trim(), StringComparison.InvariantCultureIgnoreCase));
                    if (sao != null)
                    {
                        saos.Add(sao);
                    }
                    else
                    {
                        int saoId;
                        if (int.TryParse(opname.Trim(), out saoId))
                        {
                            sao = (await GetSpecificationAttributeOptionsAsync(specificationAttribute.Id)).FirstOrDefault(s => s.Id == saoId);
                            if (sao != null)
                            {
                                saos.Add(sao);
                                // Continue skips the creation step once the id lookup has found an
                                // option.
                                continue;
                            }
                        }

                        if (importTemplate.AddNewSpecificationOption)
                        {
                            sao = new SpecificationAttributeOption() { Name = opname.Trim(), SpecificationAttributeId = specificationAttribute.Id };
                            await _specificationAttributeService.InsertSpecificationAttributeOptionAsync(sao);
                            specificationAttributeOptions[specificationAttribute.Id].Add(sao);
                            saos.Add(sao);
                        }
                    }
                }
            }

            return saos;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Checks whether a field is a linked field
        /// </summary>
        /// <param name="destinationId">A field identifier</param>
        /// <returns>true - if it is a linked field, false - otherwise</returns>
        protected override bool IsLinkedFields(string destinationId)
        {
            // Marks the four fields that ImportEntityAsync resolves itself: TaxCategoryId,
            // VendorId and DeliveryDateId by number or by name, and ManageInventoryMethodId by
            // number only. The comparison is exact and case-sensitive.
            if (destinationId.Equals("TaxCategoryId")
                || destinationId.Equals("VendorId")
                || destinationId.Equals("DeliveryDateId")
                || destinationId.Equals("ManageInventoryMethodId")
                )
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Resets every per-run tracking list declared in this class, then the base class state. It
        /// must run between import passes, because these lists are not emptied anywhere else.
        /// Otherwise a later pass would treat products cleared in an earlier pass as already done,
        /// and keep their old pictures, mappings, tier prices and other data.
        /// </summary>
        public override void ClearVariables()
        {
            deletedTierPrices = new List<int>();
            deletedProductSpecifications = new List<int>();
            deletedProductSpecificationOptions = new Dictionary<int, List<int>>();
            deletedProductAttributes = new List<int>();
            deletedProductAttributeCombinations = new List<int>();
            deletedProductAttributeValues = new Dictionary<int, List<int>>();
            deletedPictures = new List<int>();
            keptPictures = new List<int>();
            deletedCategories = new List<int>();
            deletedManufacturers = new List<int>();
            oldValuesRemovedProductIds = new List<int>();
            base.ClearVariables();
        }
        /// <summary>
        /// Import entity
        /// </summary>
        public virtual async Task<(bool, string)> ImportEntityAsync(ImportTemplate importTemplate, RowItem row)
        {
            // Imports one row. The product is looked up once by row.Key, and an error from that
            // lookup ends the call at once with (false, error). Otherwise the template's
            // EntityType picks a branch. Every branch except Product needs an existing product and
            // only logs an error line when there is none.
            if (showDebugInfo)
                await LogMessageAsync("ImportProductService. ImportEntity. row.Key=" + row.Key);

            // The debug buffer collects a trace of the row. It is logged at the early error exit
            // or at the end, and only when showDebugInfo is set.
            var debug = new StringBuilder();
            debug.AppendLine("ImportProductService. ImportEntity. row.Key=" + row.Key);

            var (product, errorMessage) = await GetEntityAsync(importTemplate, row.Key);

            if (!string.IsNullOrWhiteSpace(errorMessage))
            {
                debug.AppendLine($"    error (GetEntity) '{errorMessage}'");
                if (showDebugInfo)
                    await LogMessageAsync(debug.ToString());
                return (false, errorMessage);
            }

            // importEntity starts false and is set by whichever step writes something. Several
            // branches reassign it from UpdatePropertiesAsync, so a later step can overwrite an
            // earlier step's result in either direction.
            var importEntity = false;
            switch (importTemplate.EntityType)
            {
                case EntityType.Product:
                    {
                        // newItem marks a product created by this row. It later forces an SeName
                        // to be saved, and the template's manufacturer to be linked.
                        var newItem = false;
                        // When CheckEntityAsync returns false, the whole Product branch is skipped
                        // and the row reports nothing imported.
                        if (!await CheckEntityAsync(importTemplate, product))
                        {
                            debug.AppendLine("    error. CheckEntity is false");
                        }
                        else
                        {
                            if (product == null)
                            {
                                // New products start as simple products that are visible
                                // individually, with an order quantity range of 1 to 10000.
                                // UpdatePropertiesAsync may overwrite any of these from the row
                                // before the product is first saved.
                                product = new Product
                                {
                                    CreatedOnUtc = DateTime.UtcNow,
                                    UpdatedOnUtc = DateTime.UtcNow,
                                    ProductType = ProductType.SimpleProduct,
                                    OrderMinimumQuantity = 1,
                                    OrderMaximumQuantity = 10000,
                                    VisibleIndividually=true,
                                    
                                };
                                newItem = true;
                            }

                            (importEntity, errorMessage) = await UpdatePropertiesAsync(importTemplate, product, row);
                            // UpdatePropertiesAsync copies the row's mapped columns onto the
                            // product and reports whether anything changed. If it returns an
                            // error, none of the linked fields, pictures, mappings or downloads
                            // below are processed.
                            if (!string.IsNullOrWhiteSpace(errorMessage))
                            {
                                debug.AppendLine($"    error (UpdateProperties) '{errorMessage}'");
                            }
                            else
                            {
                                // The ParentGroupedProduct cell holds another product's key, which
                                // is looked up with the same ProductKey and template filters as
                                // the row itself. A lookup error exits the switch through break,
                                // skipping the save and every later step for this row. A key that
                                // finds no product is ignored.
                                var newValue = row.NewValues.FirstOrDefault(p => p.DestinationId.Equals("ParentGroupedProduct"))?.Value;
                                if (!string.IsNullOrWhiteSpace(newValue))
                                {
                                    var (parentGroupedProductEntity, errorMessage2) = await GetEntityAsync(importTemplate, newValue);
                                    errorMessage = errorMessage2;
                                    if (!string.IsNullOrWhiteSpace(errorMessage))
                                    {
                                        importEntity = false;
                                        debug.AppendLine($"    error (Get Parent Grouped Product Entity) '{errorMessage}'");
                                        break;
                                    }
                                    if (parentGroupedProductEntity != null)
                                    {
                                        product.ParentGroupedProductId = parentGroupedProductEntity.Id;
                                        importEntity = true;
                                    }
                                }

                                // Tax category: the TaxCategoryId cell wins over TaxCategory when
                                // both are filled. A number is stored as the id without checking
                                // that it exists. Other text is matched, ignoring case, against
                                // all tax category names. For example, "5" sets TaxCategoryId to
                                // 5, and "Books" sets the id of a category named "books". An
                                // unknown name only adds a debug error and leaves the current
                                // value.
                                newValue = row.NewValues.FirstOrDefault(p => p.DestinationId.Equals("TaxCategoryId"))?.Value;
                                if (string.IsNullOrWhiteSpace(newValue))
                                    newValue = row.NewValues.FirstOrDefault(p => p.DestinationId.Equals("TaxCategory"))?.Value;
                                if (!string.IsNullOrWhiteSpace(newValue))
                                {
                                    int newIntValue = 0;
                                    if (int.TryParse(newValue, out newIntValue))
                                    {
                                        product.TaxCategoryId = newIntValue;
                                        importEntity = true;
                                    }
                                    else
                                    {
                                        var taxCategory = (await _taxCategoryService.GetAllTaxCategoriesAsync())
                                            .Where(c => c.Name.Equals(newValue, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
                                        if (taxCategory != null)
                                        {
                                            product.TaxCategoryId = taxCategory.Id;
                                            importEntity = true;
                                        }
                                        else
                                            debug.AppendLine($"    error: wrong TaxCategoryId='{newValue}'");
                                    }
                                }
                                // DeliveryDateId follows the same rule as tax category: numeric
                                // text is taken as the id, and other text is matched by name
                                // against all delivery dates, ignoring case.
                                newValue = row.NewValues.FirstOrDefault(p => p.DestinationId.Equals("DeliveryDateId"))?.Value;
                                if (!string.IsNullOrWhiteSpace(newValue))
                                {
                                    int newIntValue = 0;
                                    if (int.TryParse(newValue, out newIntValue))
                                    {
                                        product.DeliveryDateId = newIntValue;
                                        importEntity = true;
                                    }
                                    else
                                    {
                                        var deliveryDate = (await _dateRangeService.GetAllDeliveryDatesAsync())
                                            .Where(c => c.Name.Equals(newValue, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
                                        if (deliveryDate != null)
                                        {
                                            product.DeliveryDateId = deliveryDate.Id;
                                            importEntity = true;
                                        }
                                        else
                                            debug.AppendLine($"    error: wrong DeliveryDateId='{newValue}'");
                                    }
                                }
                                // ManageInventoryMethodId accepts only a number; non-numeric text
                                // is ignored without any debug message.
                                newValue = row.NewValues.FirstOrDefault(p => p.DestinationId.Equals("ManageInventoryMethodId"))?.Value;
                                if (!string.IsNullOrWhiteSpace(newValue))
                                {
                                    int newIntValue = 0;
                                    if (int.TryParse(newValue, out newIntValue))
                                    {
                                        product.ManageInventoryMethodId = newIntValue;
                                        importEntity = true;
                                    }
                                }

                                // Vendor: the VendorId cell wins over Vendor. A number is used as
                                // the id. Other text is passed to GetAllVendorsAsync, and the
                                // results are filtered to a vendor whose name equals the text
                                // ignoring case; with no such vendor, only a debug error is added.
                                newValue = row.NewValues.FirstOrDefault(p => p.DestinationId.Equals("VendorId"))?.Value;
                                if (string.IsNullOrWhiteSpace(newValue))
                                    newValue = row.NewValues.FirstOrDefault(p => p.DestinationId.Equals("Vendor"))?.Value;
                                if (!string.IsNullOrWhiteSpace(newValue))
                                {
                                    int newIntValue = 0;
                                    if (int.TryParse(newValue, out newIntValue))
                                    {
                                        product.VendorId = newIntValue;
                                        importEntity = true;
                                    }
                                    else
                                    {
                                        var vendor = (await _vendorService.GetAllVendorsAsync(newValue)).FirstOrDefault(v => v.Name.Equals(newValue, StringComparison.InvariantCultureIgnoreCase));
                                        if (vendor != null)
                                        {
                                            product.VendorId = vendor.Id;
                                            importEntity = true;
                                        }
                                        else
                                            debug.AppendLine($"    error: wrong VendorId='{newValue}'");
                                    }
                                }

                                // The product is saved only when something changed. The row key is
                                // first written into the field that ProductKey names, so a new
                                // product gets its SKU, GTIN or part number from row.Key.
                                if (importEntity)
                                {
                                    switch (importTemplate.ProductKey)
                                    {
                                        case ProductKey.Sku:
                                            if (product.Sku != row.Key)
                                            {
                                                product.Sku = row.Key;
                                            }
                                            break;
                                        case ProductKey.Gtin:
                                            if (product.Gtin != row.Key)
                                            {
                                                product.Gtin = row.Key;
                                            }
                                            break;
                                        case ProductKey.ManufacturerPartNumber:
                                            if (product.ManufacturerPartNumber != row.Key)
                                            {
                                                product.ManufacturerPartNumber = row.Key;
                                            }
                                            break;
                                    }
                                    // An Id of 0 means the product has not been stored yet. Only
                                    // then are the template's VendorId and WarehouseId applied; a
                                    // non-zero value overrides a vendor set from the row. Existing
                                    // products keep their own vendor and warehouse.
                                    if (product.Id!=0)
                                    {
                                        await _productService.UpdateProductAsync(product);
                                        if (showDebugInfo)
                                            await LogMessageAsync($"ImportProductService. ImportEntity. The product was updated with Id={product.Id}, Key={row.Key}");
                                    }
                                    else
                                    {
                                        if (importTemplate.VendorId != 0)
                                            product.VendorId = importTemplate.VendorId;
                                        if (importTemplate.WarehouseId != 0)
                                            product.WarehouseId = importTemplate.WarehouseId;
                                        await _productService.InsertProductAsync(product);
                                        if (showDebugInfo)
                                            await LogMessageAsync($"ImportProductService. ImportEntity. The new product was created with Id={product.Id}, Key={row.Key}");
                                    }
                                }

                                // Every Picture cell with text is imported in order, and the first
                                // error stops the loop. errorMessage is replaced with each
                                // picture's result, so after the loop it holds the failing
                                // picture's error or blank text.
                                var pictures = row.NewValues.Where(p => p.DestinationId.Equals("Picture")).Select(p => p.Value).Where(s => !string.IsNullOrWhiteSpace(s)).ToList();
                                foreach (var pictureName in pictures)
                                {
                                    var (picture, errorMessage2, existingPictureId) = await ImportProductPictureAsync(importTemplate, row, product.Name, product, debug, pictureName);
                                    errorMessage = errorMessage2;
                                    if (!string.IsNullOrWhiteSpace(errorMessage2))
                                    {
                                        debug.AppendLine($"    error (ImportPicture) '{errorMessage2}'");
                                        break;
                                    }
                                    if (picture != null)
                                    {
                                        debug.AppendLine($"    created picture.Id='{picture.Id}'");
                                        importEntity = true;
                                    }
                                }

                                // A new product always gets an SeName; an existing product gets
                                // one only when the row fills the SeName cell. SaveSeNameAsync
                                // receives both the cell value and the product name, with language
                                // 0.
                                var seName = row.NewValues.FirstOrDefault(p => p.DestinationId.Equals("SeName"))?.Value;
                                if (newItem || !string.IsNullOrWhiteSpace(seName))
                                {
                                    var resSeName = await this.SaveSeNameAsync<Product>(importTemplate, product, seName, product.Name, 0);
                                    debug.AppendLine($"    SaveSeName source seName='{seName}', saved seName={resSeName}");
                                    importEntity = true;
                                }
                                
                                // From here, errors are appended with += so that category,
                                // manufacturer, discount and download errors all reach the caller.
                                // A category error also skips manufacturers, discounts,
                                // specifications and downloads, because all of them sit inside
                                // this else branch.
                                var (categories, errorMessage4) = await GetCategoriesByIdAsync(row);
                                errorMessage += errorMessage4;
                                if (!string.IsNullOrWhiteSpace(errorMessage4))
                                {
                                    debug.AppendLine($"    error (GetCategoryById) '{errorMessage4}'");
                                }
                                else
                                {
                                    if (categories.Any())
                                    {
                                        // Old category mappings are removed only when the row
                                        // names at least one category, so a blank Category cell
                                        // leaves existing mappings untouched.
                                        if (importTemplate.RemoveCategories)
                                            await RemoveCategoriesAsync(product, debug);

                                        foreach (var category in categories)
                                        {
                                            // The mappings are re-read for each category, so a
                                            // category that is already linked, by an earlier row
                                            // or an earlier loop pass, is not linked twice.
                                            var productCategory = (await _categoryService.GetProductCategoriesByProductIdAsync(product.Id, true)).FirstOrDefault(p => p.CategoryId == category.Id);
                                            if (productCategory == null)
                                            {
                                                productCategory = new ProductCategory
                                                {
                                                    ProductId = product.Id,
                                                    CategoryId = category.Id,
                                                };
                                                importEntity = true;
                                                await _categoryService.InsertProductCategoryAsync(productCategory);
                                                debug.AppendLine($"    added to category - Id={category.Id}, name={category.Name}");
                                            }
                                        }
                                    }
                                    // Manufacturers follow the category pattern: removal only when
                                    // the row names at least one, then a link for each named
                                    // manufacturer that is not yet linked. An error here skips
                                    // discounts, specifications and downloads.
                                    var (manufacturers, errorMessage5) = await GetManufacturersByIdAsync(row);
                                    errorMessage += errorMessage5;
                                    if (!string.IsNullOrWhiteSpace(errorMessage5))
                                    {
                                        debug.AppendLine($"    error (GetManufacturerById) '{errorMessage5}'");
                                    }
                                    else
                                    {
                                        if (manufacturers.Any())
                                        {
                                            if (importTemplate.RemoveManufacturers)
                                                await RemoveManufacturersAsync(product, debug);

                                            foreach (var manufacturer in manufacturers)
                                            {
                                                var productManufacturer = (await _manufacturerService.GetProductManufacturersByProductIdAsync(product.Id, true)).FirstOrDefault(p => p.ManufacturerId == manufacturer.Id);
                                                if (productManufacturer == null)
                                                {
                                                    productManufacturer = new ProductManufacturer
                                                    {
                                                        ProductId = product.Id,
                                                        ManufacturerId = manufacturer.Id,
                                                    };
                                                    importEntity = true;
                                                    await _manufacturerService.InsertProductManufacturerAsync(productManufacturer);
                                                    debug.AppendLine($"    added to manufacturer - Id={manufacturer.Id}, name={manufacturer.Name}");
                                                }
                                            }
                                        }
                                        // A newly created product is also linked to the template's
                                        // filter manufacturer, unless the row already names it.
                                        // That way GetEntityAsync's manufacturer filter finds the
                                        // product on the next import instead of discarding it.
                                        if (newItem && importTemplate.ManufacturerId != 0 && !manufacturers.Any(m => m.Id == importTemplate.ManufacturerId))
                                        {
                                            var productManufacturer = new ProductManufacturer
                                            {
                                                ProductId = product.Id,
                                                ManufacturerId = importTemplate.ManufacturerId,
                                            };
                                            await _manufacturerService.InsertProductManufacturerAsync(productManufacturer);
                                            debug.AppendLine($"    added to manufacturer from filter - Id={importTemplate.ManufacturerId}");
                                        }

                                        // Discounts: when the row names any, the product's
                                        // existing AssignedToSkus links are dropped first (once
                                        // per product per run), and then each named discount is
                                        // linked. HasDiscountsApplied is recalculated when
                                        // anything was deleted or added.
                                        var (discounts, errorMessage6) = await GetDiscountsByIdAsync(row, DiscountType.AssignedToSkus);
                                        errorMessage += errorMessage6;
                                        if (!string.IsNullOrWhiteSpace(errorMessage6))
                                        {
                                            debug.AppendLine($"    error (GetDiscountsById) '{errorMessage6}'");
                                        }
                                        else
                                        {
                                            if (discounts.Any())
                                            {
                                                var updateDiscount = await RemoveDiscountsAsync(product, debug);
                                                foreach (var discount in discounts)
                                                {
                                                    if (await _productService.GetDiscountAppliedToProductAsync(product.Id, discount.Id) == null)
                                                    {
                                                        updateDiscount = true;
                                                        await _productService.InsertDiscountProductMappingAsync(new DiscountProductMapping { EntityId = product.Id, DiscountId = discount.Id });
                                                        importEntity = true;
                                                        debug.AppendLine($"    added the discount - Id={discount.Id}, name={discount.Name}");
                                                    }
                                                }
                                                if (updateDiscount)
                                                {
                                                    await _productService.UpdateHasDiscountsAppliedAsync(product);
                                                }
                                            }
                                            // Specification cells are named SpecificationAttribute
                                            // followed by an attribute id, such as
                                            // SpecificationAttribute12. The two
                                            // DefaultValueSpecification cells are read once per
                                            // row, at the first cell that resolves to options, and
                                            // apply to every later specification cell of the row.
                                            // Without them, new links allow filtering and show on
                                            // the product page, and existing links keep their
                                            // settings.
                                            var readDefaultValues = false;
                                            var hasDefaultValueAllowFiltering = false;
                                            var hasDefaultValueShowOnProductPage = false;
                                            var defaultValueAllowFiltering = true;
                                            var defaultValueShowOnProductPage = true;
                                            foreach (var ri2 in row.NewValues)
                                            {
                                                if (!ri2.DestinationId.StartsWith("SpecificationAttribute"))
                                                    continue;
                                                if (string.IsNullOrWhiteSpace(ri2.Value))
                                                    continue;
                                                var spId = 0;
                                                // A suffix that is not a number logs an error. A
                                                // numeric id with no matching attribute is skipped
                                                // without any message.
                                                if (int.TryParse(ri2.DestinationId.Substring("SpecificationAttribute".Length), out spId))
                                                {
                                                    var sa = (await GetSpecificationAttributesAsync()).FirstOrDefault(s => s.Id == spId);
                                                    if (sa != null)
                                                    {
                                                        bool updateSpecification;
                                                        // Multiple values separated by "|" are allowed here,
                                                        // so one cell can link the product to several
                                                        // options of the same attribute.
                                                        var saoptions = await GetSpecificationAttributeOptionsAsync(importTemplate, sa, true, ri2.Value);
                                                        if (saoptions.Any())
                                                        {
                                                            if (!readDefaultValues)
                                                            {
                                                                readDefaultValues = true;
                                                                var boleanValue = GetBoleanValue(row, "DefaultValueSpecificationAttributeAllowFiltering");
                                                                if (boleanValue.HasValue)
                                                                {
                                                                    hasDefaultValueAllowFiltering = true;
                                                                    defaultValueAllowFiltering = boleanValue.Value;
                                                                }
                                                                boleanValue = GetBoleanValue(row, "DefaultValueSpecificationAttributeShowOnProductPage");
                                                                if (boleanValue.HasValue)
                                                                {
                                                                    hasDefaultValueShowOnProductPage = true;
                                                                    defaultValueShowOnProductPage = boleanValue.Value;
                                                                }
                                                            }
                                                            var productSpecificationAttributes = await _specificationAttributeService.GetProductSpecificationAttributesAsync(product.Id);
                                                            foreach (var sao in saoptions)
                                                            {
                                                                debug.AppendLine($"    checking specification attribute: option Id={sao.Id}, option name={sao.Name}, attribute Id={sao.SpecificationAttributeId}");
                                                                var psa = productSpecificationAttributes.FirstOrDefault(p => p.SpecificationAttributeOptionId == sao.Id);
                                                                // With UpdateExistingSpecifications, a link to the
                                                                // same option is reused. Failing that, the first
                                                                // link to another option of the same attribute is
                                                                // switched to the new option. For example, a product
                                                                // linked to Color=Red that receives Blue has that
                                                                // link changed to Blue, rather than gaining a second
                                                                // Color link. The default flags are applied next,
                                                                // and the link is saved only if something changed.
                                                                if (importTemplate.UpdateExistingSpecifications)
                                                                {
                                                                    updateSpecification = false;
                                                                    if (psa != null)
                                                                    {
                                                                        debug.AppendLine($"    found - psa.Id={psa.Id}, ShowOnProductPage={psa.ShowOnProductPage}, AllowFiltering={psa.AllowFiltering}");
                                                                    }
                                                                    else
                                                                    {
                                                                        foreach (var psaItem in productSpecificationAttributes)
                                                                        {
                                                                            // Each existing link's option is loaded to learn
                                                                            // which attribute it belongs to, since the link
                                                                            // itself only stores the option id.
                                                                            var sao1 = await _specificationAttributeService.GetSpecificationAttributeOptionByIdAsync(psaItem.SpecificationAttributeOptionId);
                                                                            if (sao1 != null && sao1.SpecificationAttributeId == sao.SpecificationAttributeId)
                                                                            {
                                                                                updateSpecification = true;
                                                                                psa = psaItem;
                                                                                psa.SpecificationAttributeOptionId = sao.Id;
                                                                                debug.AppendLine($"    found - SpecificationAttributeId={sao1.SpecificationAttributeId}, new value='{sao.Name}', old value='{sao1.Name}'");
                                                                                break;
                                                                            }
                                                                        }
                                                                    }
                                                                    if (psa != null)
                                                                    {
                                                                        if (hasDefaultValueAllowFiltering)
                                                                        {
                                                                            if (psa.AllowFiltering != defaultValueAllowFiltering)
                                                                            {
                                                                                updateSpecification = true;
                                                                                psa.AllowFiltering = defaultValueAllowFiltering;
                                                                            }
                                                                        }
                                                                        if (hasDefaultValueShowOnProductPage)
                                                                        {
                                                                            if (psa.ShowOnProductPage != defaultValueShowOnProductPage)
                                                                            {
                                                                                updateSpecification = true;
                                                                                psa.ShowOnProductPage = defaultValueShowOnProductPage;
                                                                            }
                                                                        }
                                                                        if (updateSpecification)
                                                                        {
                                                                            await _specificationAttributeService.UpdateProductSpecificationAttributeAsync(psa);
                                                                            debug.AppendLine($"    updated SpecificationAttributeOption - Id={sao.Id}, name={sao.Name}");
                                                                            importEntity = true;
                                                                        }
                                                                    }
                                                                }
                                                                // A new link is inserted when the option is not
                                                                // linked and nothing was reused. Without
                                                                // UpdateExistingSpecifications, an option that is
                                                                // already linked is still found by the lookup above
                                                                // and is left as it is. New links use the default
                                                                // flags, which stay true when the row gave none.
                                                                if (psa == null)
                                                                {
                                                                    psa = new ProductSpecificationAttribute
                                                                    {
                                                                        ProductId = product.Id,
                                                                        SpecificationAttributeOptionId = sao.Id,
                                                                        AllowFiltering = defaultValueAllowFiltering,
                                                                        ShowOnProductPage = defaultValueShowOnProductPage,
                                                                    };
                                                                    await _specificationAttributeService.InsertProductSpecificationAttributeAsync(psa);
                                                                    debug.AppendLine($"    added to SpecificationAttributeOption - Id={sao.Id}, name={sao.Name}");
                                                                    importEntity = true;
                                                                }
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // No option matched and none was created, so the
                                                            // cell is treated as a custom value. The first
                                                            // non-Option link of this attribute gets its
                                                            // CustomValue updated if it differs. If the product
                                                            // has no such link, only an error line is logged and
                                                            // nothing is inserted.
                                                            updateSpecification = false;
                                                            var productSpecificationAttributes = await _specificationAttributeService.GetProductSpecificationAttributesAsync(product.Id);
                                                            foreach (var psa in productSpecificationAttributes)
                                                            {
                                                                // Option-type links hold a chosen option rather than
                                                                // free text, so they cannot take a custom value.
                                                                if (psa.AttributeType == SpecificationAttributeType.Option)
                                                                    continue;
                                                                
                                                                var sao = await _specificationAttributeService.GetSpecificationAttributeOptionByIdAsync(psa.SpecificationAttributeOptionId);
                                                                if (sao != null && sao.SpecificationAttributeId == sa.Id)
                                                                {
                                                                    if (psa.CustomValue != ri2.Value)
                                                                    {
                                                                        psa.CustomValue = ri2.Value;
                                                                        await _specificationAttributeService.UpdateProductSpecificationAttributeAsync(psa);
                                                                        debug.AppendLine($"    updated SpecificationAttributeOption - Id={sao.Id}, CustomValue={psa.CustomValue}");
                                                                        importEntity = true;
                                                                    }
                                                                    updateSpecification = true;
                                                                    break;
                                                                }
                                                            }
                                                            if (!updateSpecification)
                                                            {
                                                                debug.AppendLine($"    error can't find the option '{ri2.Value}' for product specification Id={spId}");
                                                            }
                                                        }
                                                    }
                                                }
                                                else
                                                    debug.AppendLine($"    error (wrong product specfication ID) '{ri2.DestinationId}'");
                                            }

                                            // Download and SampleDownload cells are imported in
                                            // that order. A new download replaces the product's
                                            // previous one, whose record is deleted. An error in
                                            // Download skips SampleDownload entirely. The product
                                            // is saved once at the end if either download changed.
                                            var updateDownload = false;
                                            var (download, errorMessage8) = await ImportDownloadAsync(row, "Download");
                                            errorMessage += errorMessage8;
                                            if (!string.IsNullOrWhiteSpace(errorMessage8))
                                            {
                                                debug.AppendLine($"    error (Import Download) '{errorMessage8}'");
                                            }
                                            else
                                            {
                                                if (download != null)
                                                {
                                                    // A DownloadId of 0 means the product had no
                                                    // download before, so there is nothing to delete.
                                                    if (product.DownloadId != 0)
                                                    {
                                                        var oldDownload = await _downloadService.GetDownloadByIdAsync(product.DownloadId);
                                                        if (oldDownload != null)
                                                            await _downloadService.DeleteDownloadAsync(oldDownload);
                                                    }
                                                    product.DownloadId = download.Id;
                                                    product.IsDownload = true;
                                                    updateDownload = true;
                                                    debug.AppendLine($"    created Download.Id='{download.Id}'");
                                                }
                                                (download, errorMessage8) = await ImportDownloadAsync(row, "SampleDownload");
                                                errorMessage += errorMessage8;
                                                if (!string.IsNullOrWhiteSpace(errorMessage8))
                                                {
                                                    debug.AppendLine($"    error (Import SampleDownload) '{errorMessage8}'");
                                                }
                                                else
                                                {
                                                    if (download != null)
                                                    {
                                                        // Mirrors the Download step for the sample download,
                                                        // deleting the previous sample record before the new
                                                        // id is stored.
                                                        if (product.SampleDownloadId != 0)
                                                        {
                                                            var oldDownload = await _downloadService.GetDownloadByIdAsync(product.SampleDownloadId);
                                                            if (oldDownload != null)
                                                                await _downloadService.DeleteDownloadAsync(oldDownload);
                                                        }
                                                        product.SampleDownloadId = download.Id;
                                                        product.HasSampleDownload = true;
                                                        updateDownload = true;
                                                        debug.AppendLine($"    created SampleDownload.Id='{download.Id}'");
                                                    }
                                                    if (updateDownload)
                                                    {
                                                        importEntity = true;
                                                        await _productService.UpdateProductAsync(product);
                                                    }
                                                }
                                            }
                                        }                                        
                                    }
                                }
                            }
                        }
                        break;
                    }
                // Localized product rows: SaveLocalizedValueAsync writes the row's per-language
                // fields. A filled SeName cell also saves a localized slug for the row's language.
                // When the row's language cannot be resolved to a non-zero id, the slug is not
                // saved.
                case EntityType.LocalizedProduct:
                    {
                        if (product == null)
                        {
                            debug.AppendLine("    error product == null");
                        }
                        else
                        {
                            (importEntity, errorMessage) = await this.SaveLocalizedValueAsync<Product>(importTemplate, product, row);
                            if (!string.IsNullOrWhiteSpace(errorMessage))
                            {
                                debug.AppendLine($"    error (SaveLocalizedValue) '{errorMessage}'");
                            }
                            else
                            {
                                var seName = row.NewValues.FirstOrDefault(p => p.DestinationId.Equals("SeName"))?.Value;
                                if (!string.IsNullOrWhiteSpace(seName))
                                {
                                    var (languageId, _) = await GetLanguageIdAsync(row);
                                    if (languageId != 0)
                                    {
                                        // The SeName text is passed both as the slug and as the
                                        // name argument, together with the resolved language id.
                                        var resSeName = await this.SaveSeNameAsync<Product>(importTemplate, product, seName, seName, languageId);
                                        debug.AppendLine($"    SaveSeName source seName='{seName}', saved seName={resSeName}");
                                        importEntity = true;
                                    }
                                }
                            }
                        }
                        break;
                    }
                // Store mapping rows write the product's store mappings through the base helper.
                // The product is saved afterwards only when a mapping changed and no error was
                // reported.
                case EntityType.StoreMappingProduct:
                    {
                        if (product == null)
                        {
                            debug.AppendLine("    error product == null");
                        }
                        else
                        {
                            (importEntity, errorMessage) = await this.SaveStoreMappingValueAsync<Product>(importTemplate, product, row);
                            if (!string.IsNullOrWhiteSpace(errorMessage))
                            {
                                debug.AppendLine($"    error (SaveStoreMappingValue) '{errorMessage}'");
                            }
                            else if (importEntity)
                            {
                                await _productService.UpdateProductAsync(product);
                            }
                        }
                        break;
                    }
                // ACL rows follow the store mapping pattern, writing customer role access through
                // SaveAclMappingValueAsync and saving the product only when something changed.
                case EntityType.AclMappingProduct:
                    {
                        if (product == null)
                        {
                            debug.AppendLine("    error product == null");
                        }
                        else
                        {
                            (importEntity, errorMessage) = await this.SaveAclMappingValueAsync<Product>(importTemplate, product, row);
                            if (!string.IsNullOrWhiteSpace(errorMessage))
                            {
                                debug.AppendLine($"    error (SaveAclMappingValue) '{errorMessage}'");
                            }
                            else if (importEntity)
                            {
                                await _productService.UpdateProductAsync(product);
                            }
                        }
                        break;
                    }
                // Picture rows take one Picture cell per row. A new picture is linked with the
                // row's DisplayOrder. A picture that ImportPictureAsync reports as already
                // existing keeps its link; only its display order is updated, when the row gives a
                // different number.
                case EntityType.ProductPicture:
                    {
                        if (product == null)
                        {
                            debug.AppendLine("    error product == null");
                        }
                        else
                        {
                            var pictureName = row.NewValues.FirstOrDefault(p => p.DestinationId.Equals("Picture"))?.Value;
                            var (picture, errorMessage2, existingPictureId) = await ImportProductPictureAsync(importTemplate, row, product.Name, product, debug, pictureName);
                            errorMessage = errorMessage2;
                            if (!string.IsNullOrWhiteSpace(errorMessage2))
                            {
                                debug.AppendLine($"    error (ImportPicture) '{errorMessage2}'");
                            }
                            else
                            {
                                if (picture != null)
                                {
                                    importEntity = true;
                                    debug.AppendLine($"    picture was added Id={picture.Id}");
                                }
                                else if (existingPictureId > 0)
                                {
                                    var displayOrder = row.NewValues.FirstOrDefault(p => p.DestinationId.Equals("DisplayOrder"));
                                    if (displayOrder != null && !string.IsNullOrWhiteSpace(displayOrder.Value))
                                    {
                                        var displayOrderInt = 0;
                                        if (int.TryParse(displayOrder.Value, out displayOrderInt))
                                        {
                                            // The existing picture must already be linked to this
                                            // product; otherwise nothing is changed and the row
                                            // reports nothing imported.
                                            var productPicture = (await _productService.GetProductPicturesByProductIdAsync(product.Id)).FirstOrDefault(p => p.PictureId == existingPictureId);
                                            if (productPicture != null)
                                            {
                                                if (productPicture.DisplayOrder != displayOrderInt)
                                                {
                                                    productPicture.DisplayOrder = displayOrderInt;
                                                    await _productService.UpdateProductPictureAsync(productPicture);
                                                    importEntity = true;
                                                    debug.AppendLine($"    updated DisplayOrder for product Picture Id={productPicture.PictureId}");
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    }
                // Specification rows name the attribute by name or id, give an attribute type and,
                // for the option type, the option. For other types, the attribute's first option
                // is used. Remove flags then clear old links once per product, or once per product
                // and attribute. ImportAction Insert skips links that already exist, and Update
                // skips links that do not.
                case EntityType.ProductSpecification:
                    {
                        if (product == null)
                        {
                            debug.AppendLine("    error product == null");
                        }
                        else
                        {
                            var saname = row.NewValues.FirstOrDefault(p => p.DestinationId.Equals("SpecificationAttribute"))?.Value;
                            if (string.IsNullOrWhiteSpace(saname))
                            {
                                debug.AppendLine("    error - this feed file must have the column Specification Attribute");
                            }
                            else
                            {
                                var sas = await GetSpecificationAttributesAsync();
                                var sa = sas.FirstOrDefault(s => s.Name.Equals(saname, StringComparison.InvariantCultureIgnoreCase));
                                // A name match wins; numeric text is tried as an id only when no
                                // attribute has that name. If both fail, break exits the switch
                                // and the row reports nothing imported.
                                if (sa == null)
                                {
                                    int saId;
                                    if (int.TryParse(saname, out saId))
                                    {
                                        var all = await GetSpecificationAttributesAsync();
                                        sa = all.FirstOrDefault(s => s.Id == saId);
                                    }
                                    if (sa == null)
                                    {
                                        debug.AppendLine($"    error - can't find specification attribute '{saname}'");
                                        break;
                                    }
                                }
                                
                                // The type is parsed as a number first. Otherwise the four type
                                // names are recognised exactly, case-sensitively. Blank or unknown
                                // text leaves attributeTypeId at 0.
                                var attributeTypeId = 0;
                                var attributeType = row.NewValues.FirstOrDefault(p => p.DestinationId.Equals("AttributeTypeId"))?.Value;
                                if (!string.IsNullOrWhiteSpace(attributeType) && !int.TryParse(attributeType, out attributeTypeId))
                                {
                                    switch (attributeType)
                                    {
                                        case "Option":
                                            attributeTypeId = (int)SpecificationAttributeType.Option;
                                            break;
                                        case "CustomText":
                                            attributeTypeId = (int)SpecificationAttributeType.CustomText;
                                            break;
                                        case "CustomHtmlText":
                                            attributeTypeId = (int)SpecificationAttributeType.CustomHtmlText;
                                            break;
                                        case "Hyperlink":
                                            attributeTypeId = (int)SpecificationAttributeType.Hyperlink;
                                            break;
                                    }
                                }
                                // The attribute's first option is the default. It is replaced
                                // below only for option-type rows, which must name an option that
                                // exists or that may be created.
                                var sao = (await _specificationAttributeService.GetSpecificationAttributeOptionsBySpecificationAttributeAsync(sa.Id)).FirstOrDefault();
                                var optionName = row.NewValues.FirstOrDefault(p => p.DestinationId.Equals("SpecificationAttributeOption"))?.Value;
                                if (attributeTypeId == (int)SpecificationAttributeType.Option)
                                {
                                    if (string.IsNullOrWhiteSpace(optionName))
                                    {
                                        debug.AppendLine("    error - this feed file must have the column Specification Attribute Option");
                                        break;
                                    }
                                    // Only a single option is accepted here. A value containing
                                    // "|" finds nothing, and the row ends with an error.
                                    var saos = await GetSpecificationAttributeOptionsAsync(importTemplate, sa, false, optionName);
                                    if (!saos.Any())
                                    {
                                        debug.AppendLine($"    error - can't find specification attribute option '{optionName}' for attribute '{saname}'");
                                        break;
                                    }
                                    sao = saos.FirstOrDefault();
                                }
                                // Non-option types still need an option to attach the link to, so
                                // an attribute without any option cannot be imported this way.
                                if (sao == null)
                                {
                                    debug.AppendLine($"    error - specification attribute '{saname}' has no option");
                                    break;
                                }

                                // RemoveProductSpecifications takes precedence over
                                // RemoveProductSpecificationOptions; when both are set, only the
                                // full removal runs.
                                if (importTemplate.RemoveProductSpecifications)
                                {
                                    if (!deletedProductSpecifications.Any(p => p == product.Id))
                                    {
                                        var productSpecificationAttributes = await _specificationAttributeService.GetProductSpecificationAttributesAsync(product.Id);
                                        foreach (var psaItem in productSpecificationAttributes)
                                        {
                                            await _specificationAttributeService.DeleteProductSpecificationAttributeAsync(psaItem);
                                        }
                                        deletedProductSpecifications.Add(product.Id);
                                        debug.AppendLine("    old all Product Specifications were removed.");
                                    }
                                }
                                else if (importTemplate.RemoveProductSpecificationOptions)
                                {
                                    // Clears the links whose option belongs to this attribute,
                                    // once per product and attribute. For example, rows for Color
                                    // and then Size on product 7 record {7: [Color id, Size id]}.
                                    // A second Color row for product 7 then no longer deletes the
                                    // Color link that the first row created.
                                    if (!deletedProductSpecificationOptions.ContainsKey(product.Id) || !deletedProductSpecificationOptions[product.Id].Any(p=>p==sa.Id))
                                    {
                                        var productSpecificationAttributes = await _specificationAttributeService.GetProductSpecificationAttributesAsync(product.Id);
                                        foreach (var psaItem in productSpecificationAttributes)
                                        {
                                            var specAttr = await _specificationAttributeService.GetSpecificationAttributeOptionByIdAsync(psaItem.SpecificationAttributeOptionId);
                                            if (specAttr?.SpecificationAttributeId == sa.Id)
                                            {
                                                await _specificationAttributeService.DeleteProductSpecificationAttributeAsync(psaItem);
                                            }
                                        }
                                        if (!deletedProductSpecificationOptions.ContainsKey(product.Id))
                                            deletedProductSpecificationOptions.Add(product.Id, new List<int> { sa.Id });
                                        else
                                            deletedProductSpecificationOptions[product.Id].Add(sa.Id);
                                        debug.AppendLine($"    old all Product Specification Options for special attribute id={sa.Id} were removed.");
                                    }
                                }

                                // Looks for this product's link to the chosen option. Whether one
                                // exists decides how the Insert and Update actions apply.
                                var psa = (await _specificationAttributeService.GetProductSpecificationAttributesAsync(product.Id, sao.Id)).FirstOrDefault();
                                if (psa != null)
                                {
                                    if (importTemplate.ImportAction == ImportAction.Insert)
                                        break;
                                }
                                else if (psa == null)
                                {
                                    if (importTemplate.ImportAction == ImportAction.Update)
                                        break;
                                    psa = new ProductSpecificationAttribute();
                                }

                                (importEntity, errorMessage) = await UpdatePropertiesAsync(importTemplate, psa, row);
                                // These fields are set after UpdatePropertiesAsync, so they hold
                                // the resolved product, option and type whatever the row's columns
                                // contained.
                                psa.SpecificationAttributeOptionId = sao.Id;
                                psa.ProductId = product.Id;
                                psa.AttributeTypeId = attributeTypeId;

                                // An Id of 0 marks the new link created above. importEntity is set
                                // afterwards regardless of what UpdatePropertiesAsync returned.
                                if (psa.Id == 0)
                                {
                                    await _specificationAttributeService.InsertProductSpecificationAttributeAsync(psa);
                                    debug.AppendLine($"    added SpecificationAttributeOption - SpecificationAttribute Id={sao.Id} ({sao.Name}), attributeTypeId={attributeTypeId}, Option={sao.Id} ({sao.Name})");
                                }
                                else
                                {
                                    await _specificationAttributeService.UpdateProductSpecificationAttributeAsync(psa);
                                    debug.AppendLine($"    updated SpecificationAttributeOption - SpecificationAttribute Id={sao.Id} ({sao.Name}), attributeTypeId={attributeTypeId}, Option={sao.Id} ({sao.Name})");
                                }
                                importEntity = true;
                            }
                        }
                        break;
                    }
                // Attribute value rows need a ProductAttribute cell (name or id) and a Name cell.
                // The attribute is mapped to the product if it is not already. Then the value with
                // that name, ignoring case, is updated or created, subject to ImportAction. Its
                // type, associated product, picture and square picture are set before it is saved.
                case EntityType.ProductAttributeValue:
                    {
                        if (product == null)
                        {
                            debug.AppendLine("    error product == null");
                        }
                        else
                        {
                            var paname = row.NewValues.FirstOrDefault(p => p.DestinationId.Equals("ProductAttribute"))?.Value;
                            if (string.IsNullOrWhiteSpace(paname))
                            {
                                debug.AppendLine("    error - this feed file must have the column Product Attribute");
                            }
                            else
                            {
                                var pavname = row.NewValues.FirstOrDefault(p => p.DestinationId.Equals("Name"))?.Value;
                                if (string.IsNullOrWhiteSpace(pavname))
                                {
                                    debug.AppendLine("    error - this feed file must have the column Product Attribute Value Name");
                                }
                                else
                                {
                                    var pas = await GetProductAttributesAsync();
                                    var pa = pas.FirstOrDefault(s => s.Name.Equals(paname, StringComparison.InvariantCultureIgnoreCase));
                                    if (pa == null)
                                    {
                                        int paId;
                                        if (int.TryParse(paname, out paId))
                                        {
                                            var all = await GetProductAttributesAsync();
                                            pa = all.FirstOrDefault(p => p.Id == paId);
                                        }
                                        if (pa == null)
                                        {
                                            debug.AppendLine($"    error - can't find product attribute '{paname}'");
                                            break;
                                        }
                                    }
                                    // RemoveProductAttributes deletes every attribute mapping of
                                    // the product, once per run, and takes precedence.
                                    // RemoveProductAttributeValues only empties the values of this
                                    // attribute's mappings, once per product and attribute, and
                                    // keeps the mappings themselves.
                                    if (importTemplate.RemoveProductAttributes)
                                    {
                                        if (!deletedProductAttributes.Any(p => p == product.Id))
                                        {
                                            var productAttributeMappings = await _productAttributeService.GetProductAttributeMappingsByProductIdAsync(product.Id);
                                            foreach (var productAttributeMapping in productAttributeMappings)
                                                await _productAttributeService.DeleteProductAttributeMappingAsync(productAttributeMapping);
                                            deletedProductAttributes.Add(product.Id);
                                            debug.AppendLine("    old all Product Attributes were removed.");
                                        }
                                    }
                                    else if (importTemplate.RemoveProductAttributeValues)
                                    {
                                        if (!deletedProductAttributeValues.ContainsKey(product.Id) || !deletedProductAttributeValues[product.Id].Any(p => p == pa.Id))
                                        {
                                            var productAttributeMappings = await _productAttributeService.GetProductAttributeMappingsByProductIdAsync(product.Id);
                                            foreach (var productAttributeMapping in productAttributeMappings)
                                            {
                                                if (productAttributeMapping.ProductAttributeId != pa.Id)
                                                    continue;
                                                var productAttributeValues = await _productAttributeService.GetProductAttributeValuesAsync(productAttributeMapping.Id);
                                                foreach (var prodAttrValue in productAttributeValues)
                                                {
                                                    await _productAttributeService.DeleteProductAttributeValueAsync(prodAttrValue);
                                                }
                                            }
                                            if (!deletedProductAttributeValues.ContainsKey(product.Id))
                                                deletedProductAttributeValues.Add(product.Id, new List<int> { pa.Id });
                                            else
                                                deletedProductAttributeValues[product.Id].Add(pa.Id);
                                            debug.AppendLine($"    old all Product Attribute Values for product attribute id={pa.Id} were removed.");
                                        }
                                    }

                                    // The mapping is recreated here when RemoveProductAttributes
                                    // has just deleted it, or when the product never had this
                                    // attribute.
                                    var productAttributeMapping2 = (await _productAttributeService.GetProductAttributeMappingsByProductIdAsync(product.Id)).FirstOrDefault(p => p.ProductAttributeId == pa.Id);
                                    if (productAttributeMapping2 == null)
                                    {
                                        productAttributeMapping2 = InitProductAttributeMapping(pa, product);
                                        await _productAttributeService.InsertProductAttributeMappingAsync(productAttributeMapping2);
                                        debug.AppendLine($"    added product attribute mapping '{paname}' to product");
                                    }

                                    // Existing values are matched by name, ignoring case; values
                                    // with a blank name never match.
                                    var pav = (await _productAttributeService.GetProductAttributeValuesAsync(productAttributeMapping2.Id)).FirstOrDefault(p => !string.IsNullOrWhiteSpace(p.Name) && p.Name.Equals(pavname, StringComparison.InvariantCultureIgnoreCase));
                                    if (pav != null)
                                    {
                                        // With ImportAction Insert, an existing value is left
                                        // untouched and break exits the switch.
                                        if (importTemplate.ImportAction == ImportAction.Insert)
                                            break;
                                        (importEntity, errorMessage) = await UpdatePropertiesAsync(importTemplate, pav, row);
                                        pav.ProductAttributeMappingId = productAttributeMapping2.Id;
                                    }

                                    if (pav == null)
                                    {
                                        if (importTemplate.ImportAction == ImportAction.Update)
                                            break;
                                        // InitProductAttributeValue inserts the value immediately,
                                        // copying a predefined value with exactly the same name if
                                        // there is one. The value therefore already exists in the
                                        // database when the save below runs.
                                        pav = await InitProductAttributeValue(productAttributeMapping2, pavname);
                                        (importEntity, errorMessage) = await UpdatePropertiesAsync(importTemplate, pav, row);
                                        pav.ProductAttributeMappingId = productAttributeMapping2.Id;
                                    }

                                    // AttributeValueTypeId accepts a number or the names Simple
                                    // and AssociatedToProduct. Any other text sets the type to 0,
                                    // the value TryParse leaves after failing.
                                    var attributeValueTypeId = row.NewValues.FirstOrDefault(p => p.DestinationId.Equals("AttributeValueTypeId"))?.Value;
                                    if (!string.IsNullOrWhiteSpace(attributeValueTypeId))
                                    {
                                        int newIntValue = 0;
                                        if (!int.TryParse(attributeValueTypeId, out newIntValue))
                                        {
                                            switch (attributeValueTypeId)
                                            {
                                                case "Simple":
                                                    newIntValue = (int)AttributeValueType.Simple;
                                                    break;
                                                case "AssociatedToProduct":
                                                    newIntValue = (int)AttributeValueType.AssociatedToProduct;
                                                    break;
                                            }
                                        }
                                        pav.AttributeValueTypeId = newIntValue;
                                    }

                                    // The associated product is looked up with the template's
                                    // ProductKey, but without its manufacturer, vendor or
                                    // warehouse filters. The first match is used, and a key with
                                    // no match leaves the current association unchanged.
                                    var associatedProductName = row.NewValues.FirstOrDefault(p => p.DestinationId.Equals("AssociatedProductId"))?.Value;
                                    if (!string.IsNullOrWhiteSpace(associatedProductName))
                                    {
                                        var (associatedProduct, errorMessage2) = await GetProductsAsync(importTemplate.ProductKey, associatedProductName);
                                        if (!string.IsNullOrEmpty(errorMessage2))
                                            debug.AppendLine($" associatedProduct value={associatedProductName}, errorMessage={errorMessage2}");
                                        if (associatedProduct != null && associatedProduct.Any())
                                        {
                                            pav.AssociatedProductId = associatedProduct.First().Id;
                                        }
                                    }

                                    // ImportProductPictureAsync also links a newly created picture
                                    // to the product itself. The id of that new picture, or of an
                                    // existing one, becomes the value's picture.
                                    var pictures = row.NewValues.FirstOrDefault(p => p.DestinationId.Equals("Picture"))?.Value;
                                    var (picture, errorMessage3, existingPictureId) = await ImportProductPictureAsync(importTemplate, row, product.Name, product, debug, pictures);
                                    errorMessage = errorMessage3;
                                    if (!string.IsNullOrWhiteSpace(errorMessage3))
                                    {
                                        debug.AppendLine($"    error (ImportPicture) '{errorMessage3}'");
                                    }
                                    else
                                    {
                                        // A new picture's id wins; otherwise the existing picture
                                        // id is used. When both are 0, the value's current picture
                                        // is kept.
                                        var pictureId = picture?.Id ?? existingPictureId;
                                        if (pictureId != 0)
                                        {
                                            // With RemoveAssociatedPicture, the value's previous
                                            // picture record is deleted when it is being replaced
                                            // by a different picture.
                                            if (importTemplate.RemoveAssociatedPicture)
                                            {
                                                if (pav.PictureId != 0 && pav.PictureId != pictureId)
                                                {
                                                    var picture2 = await _pictureService.GetPictureByIdAsync(pav.PictureId);
                                                    if (picture2 != null)
                                                        await _pictureService.DeletePictureAsync(picture2);
                                                }
                                            }
                                            pav.PictureId = pictureId;
                                            debug.AppendLine($"    added associated picture.Id='{pictureId}'");
                                        }
                                        // ImageSquaresPicture is a separate cell, imported with
                                        // ImportOnePictureAsync. A new square picture replaces the
                                        // old one, whose record is deleted. An error here leaves
                                        // the value's changes from this row unsaved.
                                        var (imageSquaresPicture, errorMessage4) = await ImportOnePictureAsync(importTemplate, row, "", pav.ImageSquaresPictureId, "ImageSquaresPicture");
                                        errorMessage = errorMessage4;
                                        if (!string.IsNullOrWhiteSpace(errorMessage4))
                                        {
                                            debug.AppendLine($"    error (ImportPicture-ImageSquaresPicture) '{errorMessage4}'");
                                        }
                                        else
                                        {
                                            if (imageSquaresPicture != null)
                                            {
                                                if (pav.ImageSquaresPictureId != 0)
                                                {
                                                    var picture2 = await _pictureService.GetPictureByIdAsync(pav.ImageSquaresPictureId);
                                                    if (picture2 != null)
                                                        await _pictureService.DeletePictureAsync(picture2);
                                                }
                                                pav.ImageSquaresPictureId = imageSquaresPicture.Id;
                                                debug.AppendLine($"    created imageSquaresPicture.Id='{imageSquaresPicture.Id}'");
                                            }
                                            if (pav.Id == 0)
                                            {
                                                await _productAttributeService.InsertProductAttributeValueAsync(pav);
                                                debug.AppendLine($"    added ProductAttributeValue - ProductAttribute Id={pa.Id}, Value={pav.Name}");
                                            }
                                            else
                                            {
                                                await _productAttributeService.UpdateProductAttributeValueAsync(pav);
                                                debug.AppendLine($"    updated ProductAttributeValue - ProductAttribute Id={pa.Id}, Value={pav.Name}");
                                            }
                                            importEntity = true;
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    }
                // Localized attribute value rows find or create the attribute mapping as above.
                // Only an existing value named in the ProductAttributeValue cell receives
                // localized fields; an unknown value name is passed over without a message.
                case EntityType.LocalizedProductAttributeValue:
                    {
                        if (product == null)
                        {
                            debug.AppendLine("    error product == null");
                        }
                        else
                        {
                            var paname = row.NewValues.FirstOrDefault(p => p.DestinationId.Equals("ProductAttribute"))?.Value;
                            if (string.IsNullOrWhiteSpace(paname))
                            {
                                debug.AppendLine("    error - this feed file must have the column Product Attribute");
                            }
                            else
                            {
                                var pavname = row.NewValues.FirstOrDefault(p => p.DestinationId.Equals("ProductAttributeValue"))?.Value;
                                if (string.IsNullOrWhiteSpace(pavname))
                                {
                                    debug.AppendLine("    error - this feed file must have the column Product Attribute Value");
                                }
                                else
                                {
                                    var pas = await GetProductAttributesAsync();
                                    var pa = pas.FirstOrDefault(s => s.Name.Equals(paname, StringComparison.InvariantCultureIgnoreCase));
                                    if (pa == null)
                                    {
                                        int paId;
                                        if (int.TryParse(paname, out paId))
                                        {
                                            var all = await GetProductAttributesAsync();
                                            pa = all.FirstOrDefault(p => p.Id == paId);
                                        }
                                        if (pa == null)
                                        {
                                            debug.AppendLine($"    error - can't find product attribute '{paname}'");
                                            break;
                                        }
                                    }

                                    var productAttributeMapping = (await _productAttributeService.GetProductAttributeMappingsByProductIdAsync(product.Id)).FirstOrDefault(p => p.ProductAttributeId == pa.Id);
                                    if (productAttributeMapping == null)
                                    {
                                        productAttributeMapping = InitProductAttributeMapping(pa, product);
                                        await _productAttributeService.InsertProductAttributeMappingAsync(productAttributeMapping);
                                        debug.AppendLine($"    added product attribute mapping '{paname}' to product");
                                    }

                                    var productAttributeValue = (await _productAttributeService.GetProductAttributeValuesAsync(productAttributeMapping.Id)).FirstOrDefault(p => !string.IsNullOrWhiteSpace(p.Name) && p.Name.Equals(pavname, StringComparison.InvariantCultureIgnoreCase));
                                    if (productAttributeValue != null)
                                    {
                                        (importEntity, errorMessage) = await this.SaveLocalizedValueAsync<ProductAttributeValue>(importTemplate, productAttributeValue, row);
                                        if (!string.IsNullOrWhiteSpace(errorMessage))
                                        {
                                            debug.AppendLine($"    error (SaveLocalizedValue) '{errorMessage}'");
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    }
                // Attribute mapping rows create or update the product's mapping to one attribute,
                // honouring ImportAction. A newly inserted mapping is filled with copies of the
                // attribute's predefined values; an updated mapping keeps the values it has.
                case EntityType.ProductAttributeMapping:
                    {
                        if (product == null)
                        {
                            debug.AppendLine("    error product == null");
                        }
                        else
                        {
                            var paname = row.NewValues.FirstOrDefault(p => p.DestinationId.Equals("ProductAttribute"))?.Value;
                            if (string.IsNullOrWhiteSpace(paname))
                            {
                                debug.AppendLine("    error - this feed file must have the column Product Attribute");
                            }
                            else
                            {
                                var pas = await GetProductAttributesAsync();
                                var pa = pas.FirstOrDefault(s => s.Name.Equals(paname, StringComparison.InvariantCultureIgnoreCase));
                                if (pa == null)
                                {
                                    int paId;
                                    if (int.TryParse(paname, out paId))
                                    {
                                        var all = await GetProductAttributesAsync();
                                        pa = all.FirstOrDefault(p => p.Id == paId);
                                    }
                                    if (pa == null)
                                    {
                                        debug.AppendLine($"    error - can't find product attribute '{paname}'");
                                        break;
                                    }
                                }
                                var productAttributeMapping = (await _productAttributeService.GetProductAttributeMappingsByProductIdAsync(product.Id)).FirstOrDefault(p => p.ProductAttributeId == pa.Id);
                                if (productAttributeMapping != null)
                                {
                                    if (importTemplate.ImportAction == ImportAction.Insert)
                                        break;
                                    (importEntity, errorMessage) = await UpdatePropertiesAsync(importTemplate, productAttributeMapping, row);
                                    // These are set after UpdatePropertiesAsync, so the mapping
                                    // stays on this product and attribute whatever the row's
                                    // columns held.
                                    productAttributeMapping.ProductAttributeId = pa.Id;
                                    productAttributeMapping.ProductId = product.Id;
                                }

                                if (productAttributeMapping == null)
                                {
                                    if (importTemplate.ImportAction == ImportAction.Update)
                                        break;

                                    productAttributeMapping = InitProductAttributeMapping(pa, product);
                                    (importEntity, errorMessage) = await UpdatePropertiesAsync(importTemplate, productAttributeMapping, row);
                                    productAttributeMapping.ProductAttributeId = pa.Id;
                                    productAttributeMapping.ProductId = product.Id;
                                }

                                if (productAttributeMapping.Id == 0)
                                {
                                    await _productAttributeService.InsertProductAttributeMappingAsync(productAttributeMapping);
                                    debug.AppendLine($"    added ProductAttribute - ProductAttribute Id={pa.Id}");
                                    // Runs only after an insert, so the mapping's Id exists for
                                    // the copied values to refer to, and updated mappings are
                                    // never given duplicates.
                                    await FillAttributeValuesByDefaultAsync(productAttributeMapping);
                                }
                                else
                                {
                                    await _productAttributeService.UpdateProductAttributeMappingAsync(productAttributeMapping);
                                    debug.AppendLine($"    updated ProductAttribute - ProductAttribute Id={pa.Id}");
                                }
                                importEntity = true;
                            }
                        }
                        break;
                    }
                // Localized mapping rows only write localized fields onto an existing mapping;
                // they never create one.
                case EntityType.LocalizedProductAttributeMapping:
                    {
                        if (product == null)
                        {
                            debug.AppendLine("    error product == null");
                        }
                        else
                        {
                            var paname = row.NewValues.FirstOrDefault(p => p.DestinationId.Equals("ProductAttribute"))?.Value;
                            if (string.IsNullOrWhiteSpace(paname))
                            {
                                debug.AppendLine("    error - this feed file must have the column Product Attribute");
                            }
                            else
                            {
                                var pas = await GetProductAttributesAsync();
                                var pa = pas.FirstOrDefault(s => s.Name.Equals(paname, StringComparison.InvariantCultureIgnoreCase));
                                if (pa == null)
                                {
                                    int paId;
                                    if (int.TryParse(paname, out paId))
                                    {
                                        var all = await GetProductAttributesAsync();
                                        pa = all.FirstOrDefault(p => p.Id == paId);
                                    }
                                    if (pa == null)
                                    {
                                        debug.AppendLine($"    error - can't find product attribute '{paname}'");
                                        break;
                                    }
                                }
                                var productAttributeMapping = (await _productAttributeService.GetProductAttributeMappingsByProductIdAsync(product.Id)).FirstOrDefault(p => p.ProductAttributeId == pa.Id);
                                if (productAttributeMapping != null)
                                {
                                    (importEntity, errorMessage) = await this.SaveLocalizedValueAsync<ProductAttributeMapping>(importTemplate, productAttributeMapping, row);
                                    if (!string.IsNullOrWhiteSpace(errorMessage))
                                    {
                                        debug.AppendLine($"    error (SaveLocalizedValue) '{errorMessage}'");
                                    }
                                }
                            }
                        }
                        break;
                    }
                // Combination rows identify the combination by cells named ProductAttribute
                // followed by an attribute id. For each filled cell, the mapping and value are
                // found or created, and the value id is added to the attributes XML. For example,
                // ProductAttribute4=Red and ProductAttribute7=XL give XML selecting value Red
                // under attribute 4 and value XL under attribute 7.
                case EntityType.ProductAttributeCombination:
                    {
                        if (product == null)
                        {
                            debug.AppendLine("    error product == null");
                        }
                        else
                        {
                            var attributesXml = string.Empty;
                            foreach (var ri in row.NewValues)
                            {
                                if (!ri.DestinationId.StartsWith("ProductAttribute"))
                                    continue;
                                if (string.IsNullOrWhiteSpace(ri.Value))
                                    continue;

                                var paId = 0;
                                // A non-numeric suffix or an unknown attribute id clears the XML
                                // and stops the loop, which ends the row with an error. Mappings
                                // and values already created for earlier cells of the row stay in
                                // place.
                                if (!int.TryParse(ri.DestinationId.Substring("ProductAttribute".Length), out paId))
                                {
                                    debug.AppendLine($"    error can't try to convert product attribute Id={paId}");
                                    attributesXml = string.Empty;
                                    break;
                                }
                                var pas = await GetProductAttributesAsync();
                                var attribute = pas.FirstOrDefault(s => s.Id == paId);
                                if (attribute == null)
                                {
                                    debug.AppendLine($"    error can't find product attribute Id={paId}");
                                    attributesXml = string.Empty;
                                    break;
                                }

                                var productAttributeMapping = (await _productAttributeService.GetProductAttributeMappingsByProductIdAsync(product.Id)).FirstOrDefault(p => p.ProductAttributeId == attribute.Id);
                                if (productAttributeMapping == null)
                                {
                                    productAttributeMapping = InitProductAttributeMapping(attribute, product);
                                    await _productAttributeService.InsertProductAttributeMappingAsync(productAttributeMapping);
                                    debug.AppendLine($"    added product attribute mapping this product Id={product.Id} and product attribute Id={paId}");
                                }

                                // Values are matched by name, ignoring case. A missing value is
                                // created, copying a predefined value with exactly the same name
                                // when one exists.
                                var productAttributeValue = (await _productAttributeService.GetProductAttributeValuesAsync(productAttributeMapping.Id)).FirstOrDefault(o => o.Name.Equals(ri.Value, StringComparison.InvariantCultureIgnoreCase));
                                if (productAttributeValue == null)
                                {
                                    productAttributeValue = await InitProductAttributeValue(productAttributeMapping, ri.Value);
                                    debug.AppendLine($"    added product attribute value '{ri.Value}' this product Id={product.Id} and product attribute Id={paId}");
                                }

                                if (productAttributeValue != null)
                                {
                                    attributesXml = _productAttributeParser.AddProductAttribute(attributesXml, productAttributeMapping, productAttributeValue.Id.ToString());
                                }
                            }

                            if (string.IsNullOrWhiteSpace(attributesXml))
                            {
                                debug.AppendLine("    error attributesXml == null");
                            }
                            else
                            {
                                // RemoveOldValues deletes all existing combinations of the
                                // product, once per run, before the first new combination is
                                // looked up.
                                if (importTemplate.RemoveOldValues)
                                {
                                    if (!this.deletedProductAttributeCombinations.Any(p => p == product.Id))
                                    {
                                        var productAttributeTombinations = await _productAttributeService.GetAllProductAttributeCombinationsAsync(product.Id);
                                        foreach (var combination in productAttributeTombinations)
                                        {
                                            await _productAttributeService.DeleteProductAttributeCombinationAsync(combination);
                                        }
                                        this.deletedProductAttributeCombinations.Add(product.Id);
                                        debug.AppendLine("    old all Product Attribute Combinations were removed.");
                                    }
                                }
                                // Finds an existing combination with the same attribute selection.
                                // With ImportAction Insert an existing one is left alone, and with
                                // Update a missing one is not created; either way break exits the
                                // switch.
                                var combination2 = await this._productAttributeParser.FindProductAttributeCombinationAsync(product, attributesXml);
                                if (combination2 != null)
                                {
                                    if (importTemplate.ImportAction == ImportAction.Insert)
                                        break;
                                }
                                else
                                {
                                    if (importTemplate.ImportAction == ImportAction.Update)
                                        break;
                                    combination2 = new ProductAttributeCombination();
                                }

                                (importEntity, errorMessage) = await UpdatePropertiesAsync(importTemplate, combination2, row);
                                // AttributesXml and ProductId are set after UpdatePropertiesAsync,
                                // so the row's columns cannot replace them.
                                combination2.AttributesXml = attributesXml;
                                combination2.ProductId = product.Id;

                                var pictures = row.NewValues.FirstOrDefault(p => p.DestinationId.Equals("Picture"))?.Value;
                                var (picture, errorMessage2, existingPictureId) = await ImportProductPictureAsync(importTemplate, row, product.Name, product, debug, pictures);
                                // The check below tests the combined errorMessage. An error from
                                // UpdatePropertiesAsync or from the picture import therefore
                                // leaves the combination unsaved.
                                errorMessage += errorMessage2;
                                if (!string.IsNullOrWhiteSpace(errorMessage))
                                {
                                    debug.AppendLine($"    error (ImportPicture) '{errorMessage}'");
                                }
                                else
                                {
                                    var pictureId = picture?.Id ?? existingPictureId;
                                    if (pictureId != 0)
                                    {
                                        if (importTemplate.RemoveAssociatedPicture)
                                        {
                                            if (combination2.PictureId != 0 && combination2.PictureId != pictureId)
                                            {
                                                var picture2 = await _pictureService.GetPictureByIdAsync(combination2.PictureId);
                                                if (picture2 != null)
                                                    await _pictureService.DeletePictureAsync(picture2);
                                            }
                                        }
                                        combination2.PictureId = pictureId;
                                        debug.AppendLine($"    added associated picture.Id='{pictureId}'");
                                    }
                                    if (combination2.Id == 0)
                                    {
                                        await _productAttributeService.InsertProductAttributeCombinationAsync(combination2);
                                        debug.AppendLine($"    added ProductAttributeCombination - ProductAttribute Id={combination2.Id}, ProductId={combination2.ProductId}");
                                    }
                                    else
                                    {
                                        await _productAttributeService.UpdateProductAttributeCombinationAsync(combination2);
                                        debug.AppendLine($"    updated ProductAttributeCombination - ProductAttribute Id={combination2.Id}, ProductId={combination2.ProductId}");
                                    }
                                    importEntity = true;
                                }
                            }
                        }
                        break;
                    }
                // Tag rows: RemoveOldValues clears the product's tag mappings once per run. The
                // Name cell names the tag. An unknown tag is created through the repository, and
                // the product is linked to the tag unless it already is.
                case EntityType.ProductTag:
                    {
                        if (product == null)
                        {
                            debug.AppendLine("    error product == null");
                        }
                        else
                        {
                            if (importTemplate.RemoveOldValues)
                                await RemoveTagsAsync(product, debug);
                            
                            var name = row.NewValues.FirstOrDefault(p => p.DestinationId.Equals("Name"))?.Value;
                            if (string.IsNullOrWhiteSpace(name))
                            {
                                debug.AppendLine("    error - this feed file must have the column Name");
                            }
                            else
                            {
                                var productTags = await _productTagService.GetAllProductTagsAsync(name);
                                // The search results are narrowed to a tag whose name equals the
                                // cell, ignoring case, so only an exact name match is reused.
                                var productTag = productTags.FirstOrDefault(t => t.Name.Equals(name, StringComparison.InvariantCultureIgnoreCase));
                                if (productTag == null)
                                {
                                    productTag = new ProductTag { Name = name };
                                    await EngineContext.Current.Resolve<Nop.Data.IRepository<ProductTag>>().InsertAsync(productTag);
                                }
                                if (!(await _productTagService.GetAllProductTagsByProductIdAsync(product.Id)).Any(pt => pt.Id == productTag.Id))
                                {
                                    await _productTagService.InsertProductProductTagMappingAsync(new ProductProductTagMapping { ProductId = product.Id, ProductTagId = productTag.Id });
                                    await _productService.UpdateProductAsync(product);
                                    importEntity = true;
                                }
                                // This line is logged even when the product already had the tag
                                // and nothing was added.
                                debug.AppendLine($"    product tag was added Id={product.Id}");
                            }

                        }
                    }

                    break;
                // Tier price rows: each row inserts a new tier price and never updates an existing
                // one. With RemoveOldValues, the product's old tier prices are deleted once per
                // run, before the first new one. A feed with three rows for a product then ends
                // with exactly those three, provided none fails.
                case EntityType.TierPrice:
                    {
                        if (product == null)
                        {
                            debug.AppendLine("    error product == null");
                        }
                        else
                        {
                            if (importTemplate.RemoveOldValues)
                            {
                                if (showDebugInfo)
                                    await LogMessageAsync($"RemoveTierPrices product.Id={product.Id}, product.HasTierPrices={product.HasTierPrices}, deletedTierPrices.Any()={deletedTierPrices.Any(p => p == product.Id)}");
                                if (!deletedTierPrices.Any(p => p == product.Id))
                                {
                                    // HasTierPrices false means there is nothing to delete, but
                                    // the product is still recorded so later rows skip this check.
                                    if (product.HasTierPrices)
                                    {
                                        var tierPrices2 = await _productService.GetTierPricesByProductAsync(product.Id);
                                        foreach (var tp in tierPrices2)
                                            await _productService.DeleteTierPriceAsync(tp);
                                        debug.AppendLine("    old tier prices were removed.");
                                    }
                                    deletedTierPrices.Add(product.Id);
                                }
                            }
                            // ProductId is set before UpdatePropertiesAsync and again just before
                            // the insert, so a ProductId column in the row cannot move the price
                            // to another product.
                            var tierPrice = new TierPrice { ProductId = product.Id };
                            (importEntity, errorMessage) = await UpdatePropertiesAsync(importTemplate, tierPrice, row);
                            if (!string.IsNullOrWhiteSpace(errorMessage))
                            {
                                importEntity = false;
                                debug.AppendLine($"    error (UpdateProperties) '{errorMessage}'");
                            }
                            else
                            {
                                // Customer role: the CustomerRole cell wins over CustomerRoleId. A
                                // number is read with the invariant culture and thousands
                                // separators allowed, so "1,000" gives 1000. Other text is matched
                                // as a role system name. An unknown name sets an error and exits
                                // the switch without inserting the price. A blank cell leaves
                                // CustomerRoleId as UpdatePropertiesAsync set it.
                                var customerRole = row.NewValues.FirstOrDefault(p => p.DestinationId.Equals("CustomerRole"))?.Value;
                                if (string.IsNullOrWhiteSpace(customerRole))
                                    customerRole = row.NewValues.FirstOrDefault(p => p.DestinationId.Equals("CustomerRoleId"))?.Value;
                                if (!string.IsNullOrWhiteSpace(customerRole))
                                {
                                    var customerRoleId = 0;
                                    if (int.TryParse(customerRole, NumberStyles.Number, CultureInfo.InvariantCulture, out customerRoleId))
                                    {
                                        tierPrice.CustomerRoleId = customerRoleId;
                                    }
                                    else
                                        tierPrice.CustomerRoleId = (await _customerService.GetCustomerRoleBySystemNameAsync(customerRole))?.Id;

                                    if (tierPrice.CustomerRoleId == null)
                                    {
                                        errorMessage = $" - <span style=\"color: red;\">Error</span> Can't find the customer role '{customerRole}'.";
                                        importEntity = false;
                                        debug.AppendLine($"    error can't find the customer role '{customerRole}'");
                                        break;
                                    }
                                }

                                tierPrice.ProductId = product.Id;
                                await _productService.InsertTierPriceAsync(tierPrice);
                                
                                importEntity = true;
                                // HasTierPrices is switched on after the first insert, and the
                                // product is saved only when the flag actually changes.
                                if (!product.HasTierPrices)
                                {
                                    product.HasTierPrices = true;
                                    await _productService.UpdateProductAsync(product);
                                }
                                debug.AppendLine($"    tier price was added Id={tierPrice.Id}");
                            }
                        }
                        break;
                    }
                // Category rows link the product to each category that GetCategoriesByIdAsync
                // returns, and let UpdatePropertiesAsync fill the mapping's other fields from the
                // row. An empty result is reported as an error only when the Category cell is
                // blank. With RemoveCategories, old mappings are removed before the first
                // category, once per product per run.
                case EntityType.ProductCategory:
                    {
                        if (product == null)
                        {
                            debug.AppendLine("    error product == null");
                        }
                        else
                        {
                            var (categories, errorMessage4) = await GetCategoriesByIdAsync(row);
                            errorMessage = errorMessage4;
                            if (!string.IsNullOrWhiteSpace(errorMessage))
                            {
                                debug.AppendLine($"    error (GetCategoryById) '{errorMessage}'");
                            }
                            else if (!categories.Any())
                            {
                                var destination = row.NewValues.FirstOrDefault(p => p.DestinationId.Equals("Category"));
                                if (destination == null || string.IsNullOrWhiteSpace(destination.Value))
                                    debug.AppendLine("    error - missed column 'Category'");
                            }
                            else
                            {
                                var removeOldValues = true;
                                foreach (var category in categories)
                                {
                                    // The flag limits the call to the first category of this row,
                                    // and RemoveCategoriesAsync itself limits it to once per
                                    // product. The & operator evaluates both bools, which is
                                    // harmless here.
                                    if (importTemplate.RemoveCategories & removeOldValues)
                                    {
                                        await RemoveCategoriesAsync(product, debug);
                                        removeOldValues = false;
                                    }

                                    var productCategory = (await _categoryService.GetProductCategoriesByProductIdAsync(product.Id, true)).FirstOrDefault(p => p.CategoryId == category.Id);
                                    if (productCategory == null)
                                    {
                                        productCategory = new ProductCategory
                                        {
                                            ProductId = product.Id,
                                            CategoryId = category.Id,
                                        };
                                    }
                                    (importEntity, errorMessage) = await UpdatePropertiesAsync(importTemplate, productCategory, row);
                                    // An UpdatePropertiesAsync error stops the loop; mappings
                                    // already saved for earlier categories of the row stay.
                                    if (!string.IsNullOrWhiteSpace(errorMessage))
                                    {
                                        importEntity = false;
                                        debug.AppendLine($"    error (UpdateProperties) '{errorMessage}'");
                                        break;
                                    }

                                    productCategory.ProductId = product.Id;
                                    productCategory.CategoryId = category.Id;
                                    if (productCategory.Id == 0)
                                        await _categoryService.InsertProductCategoryAsync(productCategory);
                                    else
                                        await _categoryService.UpdateProductCategoryAsync(productCategory);
                                    importEntity = true;
                                    debug.AppendLine($"    productCategory was added CategoryId={productCategory.CategoryId}");
                                }
                            }
                        }
                        break;
                    }
                // Manufacturer rows follow the category pattern, with RemoveManufacturers and the
                // Manufacturer cell in place of the category ones.
                case EntityType.ProductManufacturer:
                    {
                        if (product == null)
                        {
                            debug.AppendLine("    error product == null");
                        }
                        else
                        {
                            var (manufacturers, errorMessage4) = await GetManufacturersByIdAsync(row);
                            errorMessage = errorMessage4;
                            if (!string.IsNullOrWhiteSpace(errorMessage))
                            {
                                debug.AppendLine($"    error (GetManufacturerById) '{errorMessage}'");
                            }
                            else if (!manufacturers.Any())
                            {
                                var destination = row.NewValues.FirstOrDefault(p => p.DestinationId.Equals("Manufacturer"));
                                if (destination == null || string.IsNullOrWhiteSpace(destination.Value))
                                    debug.AppendLine("    error - missed column 'Manufacturer'");
                            }
                            else
                            {
                                var removeOldValues = true;
                                foreach (var manufacturer in manufacturers)
                                {
                                    if (importTemplate.RemoveManufacturers & removeOldValues)
                                    {
                                        await RemoveManufacturersAsync(product, debug);
                                        removeOldValues = false;
                                    }

                                    var productManufacturer = (await _manufacturerService.GetProductManufacturersByProductIdAsync(product.Id, true)).FirstOrDefault(p => p.ManufacturerId == manufacturer.Id);
                                    if (productManufacturer == null)
                                    {
                                        productManufacturer = new ProductManufacturer
                                        {
                                            ProductId = product.Id,
                                            ManufacturerId = manufacturer.Id,
                                        };
                                    }
                                    (importEntity, errorMessage) = await UpdatePropertiesAsync(importTemplate, productManufacturer, row);
                                    if (!string.IsNullOrWhiteSpace(errorMessage))
                                    {
                                        importEntity = false;
                                        debug.AppendLine($"    error (UpdateProperties) '{errorMessage}'");
                                        break;
                                    }

                                    productManufacturer.ProductId = product.Id;
                                    productManufacturer.ManufacturerId = manufacturer.Id;
                                    if (productManufacturer.Id == 0)
                                        await _manufacturerService.InsertProductManufacturerAsync(productManufacturer);
                                    else
                                        await _manufacturerService.UpdateProductManufacturerAsync(productManufacturer);
                                    importEntity = true;
                                    debug.AppendLine($"    productManufacturer was added ManufacturerId={productManufacturer.ManufacturerId}");
                                }
                            }
                        }
                        break;
                    }
                // Related product rows link this product, as ProductId1, to every product that
                // GetProductsByIdAsync finds from the row, all with one shared DisplayOrder. An
                // existing link only has its order updated. RemoveOldValues clears the product's
                // related links before the first one, once per product per run.
                case EntityType.RelatedProduct:
                    {
                        if (product == null)
                        {
                            debug.AppendLine("    error product == null");
                        }
                        else
                        {
                            var (products, errorMessage4) = await GetProductsByIdAsync(importTemplate, row);
                            if (!string.IsNullOrWhiteSpace(errorMessage4))
                            {
                                errorMessage = errorMessage4;
                                debug.AppendLine($"    error (GetProductsById) '{errorMessage}'");
                            }
                            else
                            {
                                if (!products.Any())
                                {
                                    var destination = row.NewValues.FirstOrDefault(p => p.DestinationId.Equals("RelatedProductKey"));
                                    if (destination == null || string.IsNullOrWhiteSpace(destination.Value))
                                        debug.AppendLine("    error - missed column 'RelatedProductKey'");
                                }
                                else
                                {
                                    // One DisplayOrder applies to every linked product in the row;
                                    // a missing or unparsable value gives 0.
                                    var displayOrderInt = 0;
                                    var displayOrder = row.NewValues.FirstOrDefault(p => p.DestinationId.Equals("DisplayOrder"));
                                    if (displayOrder != null && !string.IsNullOrWhiteSpace(displayOrder.Value))
                                    {
                                        int.TryParse(displayOrder.Value, out displayOrderInt);
                                    }

                                    var removeOldValues = true;
                                    foreach (var linkedProduct in products)
                                    {
                                        RelatedProduct relatedProduct = null;
                                        if (importTemplate.RemoveOldValues & removeOldValues)
                                        {
                                            await RemoveRelatedProductsAsync(product, debug);
                                            removeOldValues = false;
                                        }
                                        relatedProduct = (await _productService.GetRelatedProductsByProductId1Async(product.Id, true)).FirstOrDefault(p => p.ProductId2 == linkedProduct.Id);
                                        if (relatedProduct == null)
                                        {
                                            relatedProduct = new RelatedProduct
                                            {
                                                ProductId1 = product.Id,
                                                ProductId2 = linkedProduct.Id,
                                                DisplayOrder = displayOrderInt
                                            };
                                            await _productService.InsertRelatedProductAsync(relatedProduct);
                                            debug.AppendLine($"    relatedProduct was added ProductId2={relatedProduct.ProductId2}");
                                        }
                                        else
                                        {
                                            if (relatedProduct.DisplayOrder != displayOrderInt)
                                            {
                                                relatedProduct.DisplayOrder = displayOrderInt;
                                                await _productService.UpdateRelatedProductAsync(relatedProduct);
                                            }
                                            debug.AppendLine($"    relatedProduct was changed ProductId2={relatedProduct.ProductId2}");
                                        }
                                        importEntity = true;
                                        relatedProduct = null;
                                    }
                                }
                            }
                        }
                        break;
                    }
                // Cross-sell rows add a link for each found product that is not yet linked.
                // Existing links are left as they are, and importEntity becomes true only when a
                // link is added.
                case EntityType.CrossSellProduct:
                    {
                        if (product == null)
                        {
                            debug.AppendLine("    error product == null");
                        }
                        else
                        {
                            var (products, errorMessage4) = await GetProductsByIdAsync(importTemplate, row);
                            if (!string.IsNullOrWhiteSpace(errorMessage4))
                            {
                                errorMessage = errorMessage4;
                                debug.AppendLine($"    error (GetProductsById) '{errorMessage}'");
                            }
                            else
                            {
                                if (!products.Any())
                                {
                                    var destination = row.NewValues.FirstOrDefault(p => p.DestinationId.Equals("CrossSellProductKey"));
                                    if (destination == null || string.IsNullOrWhiteSpace(destination.Value))
                                        debug.AppendLine("    error - missed column 'CrossSellProductKey'");
                                }
                                else
                                {
                                    var removeOldValues = true;
                                    foreach (var linkedProduct in products)
                                    {
                                        CrossSellProduct crossSellProduct = null;
                                        if (importTemplate.RemoveOldValues & removeOldValues)
                                        {
                                            await RemoveCrossSellProductsAsync(product, debug);
                                            removeOldValues = false;
                                        }
                                        crossSellProduct = (await _productService.GetCrossSellProductsByProductId1Async(product.Id, true)).FirstOrDefault(p => p.ProductId2 == linkedProduct.Id);
                                        if (crossSellProduct == null)
                                        {
                                            crossSellProduct = new CrossSellProduct
                                            {
                                                ProductId1 = product.Id,
                                                ProductId2 = linkedProduct.Id,
                                            };
                                            await _productService.InsertCrossSellProductAsync(crossSellProduct);
                                            importEntity = true;
                                            debug.AppendLine($"    crossSellProduct was added ProductId2={crossSellProduct.ProductId2}");
                                        }
                                        crossSellProduct = null;
                                    }
                                }
                            }
                        }
                        break;
                    }
            }

            // The flag says whether anything was written. errorMessage may hold text even when the
            // flag is true, because several steps append errors without clearing it.
            debug.AppendLine("    Finish");
            if (showDebugInfo)
                await LogMessageAsync(debug.ToString());
            return (importEntity, errorMessage);
        }
        #endregion
    }
}
