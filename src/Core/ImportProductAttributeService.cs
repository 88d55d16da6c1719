/*
 * Imports one row into a product attribute, or into its localized values, depending on the
 * template's EntityType. ImportEntityAsync resolves the row key through GetProductAttributeAsync,
 * by numeric id or by exact name. It then either creates or updates the attribute, or saves
 * localized values for an existing one. A newly inserted attribute is also added to the
 * productAttributes collection when that collection is present.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Nop.Core;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Discounts;
using Nop.Services.Discounts;
using Nop.Core.Domain.Localization;
using Nop.Core.Domain.Seo;
using Nop.Services.Media;
using Nop.Services.Seo;
using Nop.Services.Stores;
using MelveVo.Plugin.Feed.ImportManager.Domain;
using MelveVo.Plugin.Feed.ImportManager.Extentions;

namespace MelveVo.Plugin.Feed.ImportManager.Core
{
    public class ImportProductAttributeService : InsertEntityAbstract, IImportProductAttributeService
    {
        /// <summary>
        /// Follows the same rules as the manufacturer lookup. A blank key, an Id of 0, an unknown
        /// ProductKey or no match all yield (null, ""), meaning not found; only a non-numeric key
        /// in Id mode yields an error. Name matching uses string.Equals, which is exact and
        /// case-sensitive: key "Color" matches neither "color" nor "Color ".
        /// </summary>
        private async Task<(ProductAttribute productAttribute, string errorMessage)> GetProductAttributeAsync(ImportTemplate importTemplate, string key)
        {
            string errorMessage = "";
            if (string.IsNullOrWhiteSpace(key))
                return (null, errorMessage);
            switch (importTemplate.ProductKey)
            {
                case ProductKey.Id:
                    int id = 0;
                    if (!int.TryParse(key, out id))
                    {
                        errorMessage = $"ProductAttribute ID was wrong value '{key}'";
                        return (null, errorMessage);
                    }
                    if (id == 0)
                        return (null, errorMessage);
                    return (await _productAttributeService.GetProductAttributeByIdAsync(id), errorMessage);
                case ProductKey.Name:
                    // The name is searched in memory over the list returned by
                    // GetProductAttributesAsync, not through a service query.
                    var productAttributes = await GetProductAttributesAsync();
                    return (productAttributes.FirstOrDefault(s => s.Name.Equals(key)), errorMessage);
                default:
                    return (null, errorMessage);
            }
        }
        /// <summary>
        /// Returns whether the attribute was saved, plus any error. A failure breaks out of the
        /// switch, so the debug text is still logged before returning.
        /// </summary>
        public virtual async Task<(bool updateEntity, string errorMessage)> ImportEntityAsync(ImportTemplate importTemplate, RowItem row)
        {
            if (showDebugInfo)
                await LogMessageAsync("ImportProductAttributeService. ImportEntity. row.Key=" + row.Key);
            StringBuilder debug = new StringBuilder();
            debug.AppendLine($"ImportProductAttributeService. ImportEntity. row.Key={row.Key}");
            (ProductAttribute productAttribute, string errorMessage) = await GetProductAttributeAsync(importTemplate, row.Key);
            if (!string.IsNullOrWhiteSpace(errorMessage))
            {
                debug.AppendLine($"    error (GetEntity) '{errorMessage}'");
                return (false, errorMessage);
            }
            bool importEntity = false;
            switch (importTemplate.EntityType)
            {
                case EntityType.ProductAttribute:
                    bool checkEntityResult = await CheckEntityAsync(importTemplate, productAttribute);
                    if (!checkEntityResult)
                    {
                        debug.AppendLine($"    error. CheckEntity if false");
                        break;
                    }
                    // A missing attribute becomes a new, unsaved object. It is stored only if
                    // UpdatePropertiesAsync reports a change, so a row that sets nothing creates
                    // nothing.
                    if (productAttribute is null)
                    {
                        productAttribute = new ProductAttribute();
                    }
                    (importEntity, errorMessage) = await UpdatePropertiesAsync(importTemplate, productAttribute, row);
                    if (!string.IsNullOrWhiteSpace(errorMessage))
                    {
                        debug.AppendLine($"    error (UpdateProperties) '{errorMessage}'");
                        break;
                    }
                    if (importEntity)
                    {
                        if (productAttribute.Id != 0)
                        {
                            await _productAttributeService.UpdateProductAttributeAsync(productAttribute);
                        }
                        else
                        {
                            await _productAttributeService.InsertProductAttributeAsync(productAttribute);
                            // The null-conditional call extends productAttributes only when it
                            // exists, so that collection then includes attributes inserted by
                            // earlier rows.
                            productAttributes?.Add(productAttribute);
                        }
                    }
                    break;
                case EntityType.LocalizedProductAttribute:
                    // Localized rows need an existing attribute and never create one. Attributes
                    // have no SeName or store/ACL mapping step here.
                    if (productAttribute is null)
                    {
                        debug.AppendLine($"    error productAttribute == null");
                        break;
                    }
                    (importEntity, errorMessage) = await this.SaveLocalizedValueAsync<ProductAttribute>(importTemplate, productAttribute, row);
                    if (!string.IsNullOrWhiteSpace(errorMessage))
                    {
                        debug.AppendLine($"    error (SaveLocalizedValue) '{errorMessage}'");
                        break;
                    }
                    break;
            }
            debug.AppendLine($"    Finish");
            if(showDebugInfo)
                await LogMessageAsync(debug.ToString());
            return (importEntity, errorMessage);
        }
    }
}
