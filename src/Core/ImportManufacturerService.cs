/*
 * Imports one spreadsheet row into a nopCommerce manufacturer, or into its localized values, store
 * mappings or ACL mappings, depending on the template's EntityType. ImportEntityAsync first
 * resolves the row key to an existing manufacturer through GetManufacturerAsync, by numeric id or
 * by name, and restores a soft-deleted match. It then dispatches on EntityType. For a plain
 * manufacturer row it runs these steps in order: update properties, replace the picture, save the
 * entity, replace discount mappings, save the search-engine name. UpdateDiscountAsync records each
 * manufacturer id in the shared deletedDiscounts collection, so old discount mappings for a
 * manufacturer are cleared only on the first call for that id.
 */
using System;
using System.Collections.Generic;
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
using Nop.Core.Domain.Media;
using MelveVo.Plugin.Feed.ImportManager.Domain;
using MelveVo.Plugin.Feed.ImportManager.Extentions;

namespace MelveVo.Plugin.Feed.ImportManager.Core
{
    public class ImportManufacturerService : InsertEntityAbstract, IImportManufacturerService
    {
        /// <summary>
        /// Removes every mapping between this manufacturer and discounts of type
        /// AssignedToManufacturers, but only when the manufacturer id is not yet in
        /// deletedDiscounts. The id is then recorded there, so later rows for the same manufacturer
        /// add discounts without wiping the ones just added. Returns true only when at least one
        /// mapping was actually deleted.
        /// </summary>
        private async Task<bool> UpdateDiscountAsync(Manufacturer manufacturer, StringBuilder debug)
        {
            bool updateDiscount = false;
            if (!deletedDiscounts.Any(p => p == manufacturer.Id))
            {
                IList<Discount> _discounts = await GetDiscountsAsync(DiscountType.AssignedToManufacturers);
                foreach (Discount discount in _discounts)
                {
                    var mapping = await _manufacturerService.GetDiscountAppliedToManufacturerAsync(manufacturer.Id, discount.Id);
                    if (mapping != null)
                    {
                        await _manufacturerService.DeleteDiscountManufacturerMappingAsync(mapping);
                        updateDiscount = true;
                    }
                }
                deletedDiscounts.Add(manufacturer.Id);
            }
            // This line is appended on every call, including when the id was already recorded and
            // nothing was removed.
            debug.AppendLine($"    old discount mappings were removed.");
            return updateDiscount;
        }
        /// <summary>
        /// Resolves the row key to a manufacturer using the template's ProductKey mode. A blank
        /// key, an Id of 0, a ProductKey other than Id or Name, or no match all give (null, ""),
        /// which the caller treats as not found. Only a non-numeric key in Id mode gives an error.
        /// For example, key "abc" yields "Manufacturer ID was wrong value 'abc'", while key "0"
        /// yields a null manufacturer with no error.
        /// </summary>
        private async Task<(Manufacturer manufacturer, string errorMessage)> GetManufacturerAsync(ImportTemplate importTemplate, string key)
        {
            string errorMessage = "";
            if (string.IsNullOrWhiteSpace(key))
                return (null, errorMessage);
            Manufacturer manufacturer = null;
            switch (importTemplate.ProductKey)
            {
                case ProductKey.Id:
                    int id = 0;
                    if (!int.TryParse(key, out id))
                    {
                        errorMessage = $"Manufacturer ID was wrong value '{key}'";
                        return (null, errorMessage);
                    }
                    if (id == 0)
                        return (null, errorMessage);
                    manufacturer = await _manufacturerService.GetManufacturerByIdAsync(id);
                    break;
                case ProductKey.Name:
                    manufacturer = await _manufacturerService.GetManufacturerByNameAsync(key);
                    break;
            }
            // A soft-deleted match is undeleted and saved right away, before CheckEntityAsync or
            // any later step runs. A row keyed to it therefore revives it even if the rest of the
            // import fails.
            if (manufacturer is not null && manufacturer.Deleted)
            {
                manufacturer.Deleted = false;
                await _manufacturerService.UpdateManufacturerAsync(manufacturer);

            }
            return (manufacturer, errorMessage);
        }
        /// <summary>
        /// Imports one row and returns whether anything was saved, plus the error message from the
        /// step that stopped it. A failure inside a case only breaks out of the switch, so the
        /// debug text is still logged and the error returned. Work committed before the failure,
        /// such as an insert or a picture replacement, stays in place.
        /// </summary>
        public virtual async Task<(bool updateEntity, string errorMessage)> ImportEntityAsync(ImportTemplate importTemplate, RowItem row)
        {
            if (showDebugInfo)
                await LogMessageAsync("ImportManufacturerService. ImportEntity. row.Key=" + row.Key);
            StringBuilder debug = new StringBuilder();
            debug.AppendLine($"ImportManufacturerService. ImportEntity. row.Key={row.Key}");
            var (manufacturer, errorMessage) = await GetManufacturerAsync(importTemplate, row.Key);
            // A key lookup error returns before any entity-type logic, and the debug text gathered
            // so far is not logged on this path.
            if (!string.IsNullOrWhiteSpace(errorMessage))
            {
                debug.AppendLine($"    error (GetEntity) '{errorMessage}'");
                return (false, errorMessage);
            }
            bool importEntity = false;
            switch (importTemplate.EntityType)
            {
                case EntityType.Manufacturer:
                    // When CheckEntityAsync returns false the row is skipped silently:
                    // importEntity stays false and errorMessage stays empty.
                    bool checkEntityResult = await CheckEntityAsync(importTemplate, manufacturer);
                    if (!checkEntityResult)
                    {
                        debug.AppendLine($"    error. CheckEntity if false");
                        break;
                    }
                    bool newItem = false;
                    // No match means a new manufacturer. newItem later forces a search-engine name
                    // to be saved even when the row supplies none.
                    if (manufacturer is null)
                    {
                        manufacturer = new Manufacturer()
                        {
                            CreatedOnUtc = DateTime.UtcNow,
                            UpdatedOnUtc = DateTime.UtcNow
                        };
                        newItem = true;
                    }
                    (importEntity, errorMessage) = await UpdatePropertiesAsync(importTemplate, manufacturer, row);
                    if (!string.IsNullOrWhiteSpace(errorMessage))
                    {
                        debug.AppendLine($"    error (UpdateProperties) '{errorMessage}'");
                        break;
                    }
                    // The current PictureId is passed in along with the name. A non-null result is
                    // a picture created from the row, and it replaces the old one.
                    var (imagePicture, imageError) = await ImportOnePictureAsync(importTemplate, row, manufacturer.Name, manufacturer.PictureId, "Picture");
                    errorMessage = imageError;
                    if (!string.IsNullOrWhiteSpace(errorMessage))
                    {
                        debug.AppendLine($"    error (ImportPicture) '{errorMessage}'");
                        break;
                    }
                    if (imagePicture is not null)
                    {
                        // A PictureId of 0 means no picture. Otherwise the old picture is deleted
                        // before PictureId is repointed, so the replaced image is not left behind.
                        if (manufacturer.PictureId != 0)
                        {
                            Picture manufacturerPicture = await _pictureService.GetPictureByIdAsync(manufacturer.PictureId);
                            if (manufacturerPicture != null)
                            {
                                await _pictureService.DeletePictureAsync(manufacturerPicture);
                            }
                        }
                        manufacturer.PictureId = imagePicture.Id;
                        importEntity = true;
                        debug.AppendLine($"    created picture.Id='{imagePicture.Id}'");
                    }
                    if (importEntity)
                    {
                        // An Id of 0 means the manufacturer has never been stored, so it is
                        // inserted. This happens before the discount and SeName steps, which use
                        // manufacturer.Id.
                        if (manufacturer.Id == 0)
                            await _manufacturerService.InsertManufacturerAsync(manufacturer);
                        else
                            await _manufacturerService.UpdateManufacturerAsync(manufacturer);
                    }

                    // A discount lookup error breaks after the manufacturer may already have been
                    // saved. The entity changes stand, but the discount mappings and SeName are
                    // skipped.
                    var (discounts, errorDiscount) = await GetDiscountsByIdAsync(row, DiscountType.AssignedToManufacturers);
                    errorMessage = errorDiscount;
                    if (!string.IsNullOrWhiteSpace(errorMessage))
                    {
                        debug.AppendLine($"    error (GetDiscountsById) '{errorMessage}'");
                        break;
                    }
                    // Old mappings are cleared only when the row lists at least one discount. A
                    // row with no discounts leaves the existing mappings untouched.
                    if (discounts.Any())
                    {
                        await UpdateDiscountAsync(manufacturer, debug);
                    }
                    foreach (Discount discount in discounts)
                    {
                        // The existence check prevents duplicate mappings, for example when a
                        // later row for this manufacturer lists a discount it already has.
                        var mapping = await _manufacturerService.GetDiscountAppliedToManufacturerAsync(manufacturer.Id, discount.Id);
                        if (mapping == null)
                        {
                            await _manufacturerService.InsertDiscountManufacturerMappingAsync(new DiscountManufacturerMapping()
                            {
                                EntityId = manufacturer.Id,
                                DiscountId = discount.Id
                            });
                            importEntity = true;
                            debug.AppendLine($"    added the discount - Id={discount.Id}, name={discount.Name}");
                        }
                    }
                    // SeName is read from the row's new values by destination id. A new
                    // manufacturer always gets one, with manufacturer.Name also passed and
                    // language id 0.
                    string seName = row.NewValues.FirstOrDefault(p => p.DestinationId.Equals("SeName"))?.Value;
                    if (newItem || !string.IsNullOrWhiteSpace(seName))
                    {                        
                        string retval = await this.SaveSeNameAsync<Manufacturer>(importTemplate, manufacturer, seName, manufacturer.Name, 0);
                        debug.AppendLine($"    SaveSeName source seName='{seName}', saved seName={retval}");
                    }
                    break;
                // Localized rows need an existing manufacturer and never create one.
                case EntityType.LocalizedManufacturer:
                    if(manufacturer is null)
                    {
                        debug.AppendLine($"    error manufacturer == null");
                        break;
                    }
                    (importEntity, errorMessage) = await this.SaveLocalizedValueAsync<Manufacturer>(importTemplate, manufacturer, row);
                    if (!string.IsNullOrWhiteSpace(errorMessage))
                    {
                        debug.AppendLine($"    error (SaveLocalizedValue) '{errorMessage}'");
                        break;
                    }
                    // This reuses the seName variable declared in the Manufacturer case, because
                    // all sections of a C# switch share one scope.
                    seName = row.NewValues.FirstOrDefault(p => p.DestinationId.Equals("SeName"))?.Value;
                    if (!string.IsNullOrWhiteSpace(seName))
                    {
                        (int languageId, string _) = await GetLanguageIdAsync(row);
                        if(languageId != 0)
                        {
                            // Here seName is passed as both name arguments, unlike the
                            // base-language call, which passes manufacturer.Name.
                            string retval = await this.SaveSeNameAsync<Manufacturer>(importTemplate, manufacturer, seName, seName, languageId);
                            debug.AppendLine($"    SaveSeName source seName='{seName}', saved seName={retval}");
                            importEntity = true;
                        }
                    }                    
                    break;
                // Store-mapping and ACL-mapping rows follow the same pattern. Each needs an
                // existing manufacturer, delegates to the generic mapping helper, and saves the
                // manufacturer only when the helper reports a change.
                case EntityType.StoreMappingManufacturer:
                    if (manufacturer is null)
                    {
                        debug.AppendLine($"    error manufacturer == null");
                        break;
                    }
                    (importEntity, errorMessage) = await this.SaveStoreMappingValueAsync<Manufacturer>(importTemplate, manufacturer, row);
                    if (!string.IsNullOrWhiteSpace(errorMessage))
                    {
                        debug.AppendLine($"    error (SaveStoreMappingValue) '{errorMessage}'");
                        break;
                    }
                    if (importEntity)
                    {
                        await _manufacturerService.UpdateManufacturerAsync(manufacturer);
                    }
                    break;
                case EntityType.AclMappingManufacturer:
                    if(manufacturer is null)
                    {
                        debug.AppendLine($"    error manufacturer == null");
                        break;
                    }
                    (importEntity, errorMessage) = await this.SaveAclMappingValueAsync<Manufacturer>(importTemplate, manufacturer, row);
                    if (!string.IsNullOrWhiteSpace(errorMessage))
                    {
                        debug.AppendLine($"    error (SaveAclMappingValue) '{errorMessage}'");
                        break;
                    }
                    if (importEntity)
                    {
                        await _manufacturerService.UpdateManufacturerAsync(manufacturer);
                    } 
                    break;
            }
            // The collected debug text is written only when showDebugInfo is set. It is written
            // after every case, including ones that broke on an error.
            debug.AppendLine($"    Finish");
            if(showDebugInfo)
                await LogMessageAsync(debug.ToString());
            return (importEntity, errorMessage);
        }
    }
}
