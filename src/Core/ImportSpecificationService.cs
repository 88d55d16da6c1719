/*
 * Imports feed rows into specification attributes, their options, and the localized values of
 * both. ImportEntityAsync first resolves a base attribute from the row key through GetEntityAsync,
 * following the template's ProductKey, and then branches on the template's EntityType. Property
 * copying, checks and localized saving are done by inherited helpers, and persistence goes through
 * _specificationAttributeService. A newly inserted attribute is appended to the inherited
 * specificationAttributes list when that list exists. Trace text is collected for each row and
 * logged only when showDebugInfo is set.
 */
using MelveVo.Plugin.Feed.ImportManager.Domain;
using Nop.Core.Domain.Catalog;
using System.Text;

namespace MelveVo.Plugin.Feed.ImportManager.Core
{
    /// <summary>
    /// Represents the import Specification manager
    /// </summary>
    public class ImportSpecificationService : InsertEntityAbstract, IImportSpecificationService
    {
        /// <summary>
        /// Get of basic entity
        /// </summary>
        /// <param name="rowKey">Row link value</param>
        /// <returns>Tuple (entity, error string)</returns>
        private async Task<(SpecificationAttribute baseEntity, string errorMessage)> GetEntityAsync(ImportTemplate importTemplate, string rowKey)
        {
            // The message stays empty whenever the result is simply "no entity", so callers treat
            // any non-empty text as a hard failure; a blank key returns (null, "") rather than an
            // error.
            var errorMessage = "";
            if (String.IsNullOrWhiteSpace(rowKey))
            {
                return (null, errorMessage);
            }
            SpecificationAttribute baseEntity;
            switch (importTemplate.ProductKey)
            {
                // Id keys, traced: "abc" fails to parse and gives an error; "0" gives (null, "")
                // so the row can create a new attribute; "5" is looked up by id and that result is
                // returned as is.
                case ProductKey.Id:
                    if (!int.TryParse(rowKey, out int entityId))
                    {
                        errorMessage = $"SpecificationAttribute ID was wrong value '{rowKey}'";
                        return (null, errorMessage);
                    }
                    if (entityId == 0)
                    {
                        return (null, errorMessage);
                    }
                    baseEntity = await _specificationAttributeService.GetSpecificationAttributeByIdAsync(entityId);
                    break;
                case ProductKey.Name:
                    // string.Equals here is ordinal and case-sensitive, unlike the
                    // case-insensitive lookups in ImportEntityAsync; with duplicate names the
                    // first match wins.
                    baseEntity = (await GetSpecificationAttributesAsync()).FirstOrDefault(s => s.Name.Equals(rowKey));
                    break;
                // Any other ProductKey yields no entity and no error.
                default: return (null, errorMessage);
            }
            return (baseEntity, errorMessage);
        }
        /// <summary>
        /// Import of entity
        /// </summary>
        /// <param name="importTemplate">Import template</param>
        /// <param name="row">File row</param>
        /// <returns>Tuple (import successful, error string)</returns>
        public virtual async Task<(bool entityIsImported, string errorMessage)> ImportEntityAsync(ImportTemplate importTemplate, RowItem row)
        {
            if (showDebugInfo)
            {
                await LogMessageAsync($"{nameof(ImportSpecificationService)}. ImportEntity. row.Key={row.Key}");
            }
            // Each branch appends its failure reason here, but the text is only logged at the end;
            // the early return below skips that logging.
            var debug = new StringBuilder();
            debug.AppendLine($"{nameof(ImportSpecificationService)}. ImportEntity. row.Key={row.Key}");
            var (entity, errorMessage) = await GetEntityAsync(importTemplate, row.Key);
            // Only a GetEntityAsync error aborts at once; a null entity goes on, because the
            // branches below may create the entity or find it another way.
            if (!String.IsNullOrWhiteSpace(errorMessage))
            {
                debug.AppendLine($"    error (GetEntity) '{errorMessage}'");
                return (false, errorMessage);
            }
            // A branch that breaks early leaves this false, and errorMessage may still be empty
            // (for example when a column is missing), so the caller then gets (false, "").
            var entityIsImported = false;
            switch (importTemplate.EntityType)
            {
                case EntityType.SpecificationAttribute:
                    // A false check stops the row before any property is applied, whether or not
                    // the entity was found.
                    if (!await CheckEntityAsync(importTemplate, entity))
                    {
                        debug.AppendLine($"    error. CheckEntity if false");
                        break;
                    }
                    // A new attribute has Id 0, which sends it down the insert path below.
                    if (entity == null)
                    {
                        entity = new SpecificationAttribute();
                    }
                    (entityIsImported, errorMessage) = await UpdatePropertiesAsync(importTemplate, entity, row);
                    if (!String.IsNullOrWhiteSpace(errorMessage))
                    {
                        debug.AppendLine($"    error (UpdateProperties) '{errorMessage}'");
                        break;
                    }
                    if (entityIsImported)
                    {
                        // A non-zero Id marks an attribute that is already stored, so it is
                        // updated instead of inserted again.
                        if (entity.Id != 0)
                        {
                            await _specificationAttributeService.UpdateSpecificationAttributeAsync(entity);
                        }
                        else
                        {
                            await _specificationAttributeService.InsertSpecificationAttributeAsync(entity);
                            // The null-conditional add appends the new attribute only when the
                            // list has been set.
                            specificationAttributes?.Add(entity);
                        }
                    }
                    break;
                // Localized values are saved only for an attribute that already exists; this
                // branch never creates one.
                case EntityType.LocalizedSpecificationAttribute:
                    if (entity == null)
                    {
                        debug.AppendLine($"    error specificationAttribute == null");
                        break;
                    }
                    (entityIsImported, errorMessage) = await SaveLocalizedValueAsync<SpecificationAttribute>(importTemplate, entity, row);
                    if (!String.IsNullOrWhiteSpace(errorMessage))
                    {
                        debug.AppendLine($"    error (SaveLocalizedValue) '{errorMessage}'");
                    }
                    break;
                case EntityType.SpecificationAttributeOption:
                    // When the row key did not resolve, the SpecificationAttribute column is
                    // tried, first as a case-insensitive name and then as an id. For example, "12"
                    // matches no name, parses to 12 and matches the attribute whose Id is 12.
                    if (entity == null)
                    {
                        var saName = row.NewValues.FirstOrDefault(p => p.DestinationId.Equals("SpecificationAttribute"))?.Value;
                        if (String.IsNullOrWhiteSpace(saName))
                        {
                            debug.AppendLine($"    error - this feed file must have the column Specification Attribute Id or Specification Attribute Name");
                            break;
                        }
                        entity = (await GetSpecificationAttributesAsync()).FirstOrDefault(so => so.Name.Equals(saName, StringComparison.InvariantCultureIgnoreCase));
                        if (entity == null)
                        {
                            if (int.TryParse(saName, out int saId))
                            {
                                entity = (await GetSpecificationAttributesAsync()).FirstOrDefault(s => s.Id == saId);
                            }
                        }
                    }
                    if (entity == null)
                    {
                        debug.AppendLine($"    error specificationAttribute == null");
                        break;
                    }
                    // The option is identified by its Name column within the resolved attribute,
                    // compared case-insensitively.
                    var saoName = row.NewValues.FirstOrDefault(p => p.DestinationId.Equals("Name"))?.Value;
                    if (String.IsNullOrWhiteSpace(saoName))
                    {
                        debug.AppendLine($"    error - this feed file must have the column Specification Attribute Option Name");
                        break;
                    }
                    var sao = (await GetSpecificationAttributeOptionsAsync(entity.Id)).FirstOrDefault(so => so.Name.Equals(saoName, StringComparison.InvariantCultureIgnoreCase));
                    if (!await CheckEntityAsync(importTemplate, sao))
                    {
                        debug.AppendLine($"    error. CheckEntity if false");
                        break;
                    }
                    // A new option is bound to the resolved attribute before its properties are
                    // applied.
                    if (sao == null)
                        sao = new SpecificationAttributeOption { SpecificationAttributeId = entity.Id };
                    (entityIsImported, errorMessage) = await UpdatePropertiesAsync(importTemplate, sao, row);
                    // Set again after UpdatePropertiesAsync so that the option stays linked to the
                    // resolved attribute, whatever values were applied.
                    sao.SpecificationAttributeId = entity.Id;
                    if (!String.IsNullOrWhiteSpace(errorMessage))
                    {
                        debug.AppendLine($"    error (UpdateProperties) '{errorMessage}'");
                        break;
                    }
                    // The option is written only when UpdatePropertiesAsync reported an import; a
                    // non-zero Id again selects update over insert.
                    if (entityIsImported)
                    {
                        if (sao.Id != 0)
                        {
                            await _specificationAttributeService.UpdateSpecificationAttributeOptionAsync(sao);
                        }
                        else
                        {
                            await _specificationAttributeService.InsertSpecificationAttributeOptionAsync(sao);
                        }
                    }
                    break;
                // Unlike the option branch, this fallback tries the SpecificationAttribute column
                // only as a name; a numeric value is not retried as an id.
                case EntityType.LocalizedSpecificationAttributeOption:
                    if (entity == null)
                    {
                        var saName = row.NewValues.FirstOrDefault(p => p.DestinationId.Equals("SpecificationAttribute"))?.Value;
                        if (String.IsNullOrWhiteSpace(saName))
                        {
                            debug.AppendLine($"    error - this feed file must have the column Specification Attribute Id or Specification Attribute Name");
                            break;
                        }
                        entity = (await GetSpecificationAttributesAsync()).FirstOrDefault(so => so.Name.Equals(saName, StringComparison.InvariantCultureIgnoreCase));
                    }
                    if (entity == null)
                    {
                        debug.AppendLine($"    error specificationAttribute == null");
                        break;
                    }
                    // Here the option comes from the SpecificationAttributeOption column rather
                    // than Name. It is matched first by case-insensitive name among the
                    // attribute's options, then by numeric id.
                    var optionName = row.NewValues.FirstOrDefault(p => p.DestinationId.Equals("SpecificationAttributeOption"))?.Value;
                    if (String.IsNullOrWhiteSpace(optionName))
                    {
                        debug.AppendLine($"    error - this feed file must have the column Specification Attribute Option Name");
                        break;
                    }
                    var specificationAttributeOption = (await GetSpecificationAttributeOptionsAsync(entity.Id)).FirstOrDefault(so => so.Name.Equals(optionName, StringComparison.InvariantCultureIgnoreCase));
                    if (specificationAttributeOption == null)
                    {
                        if (int.TryParse(optionName, out int saoId))
                        {
                            specificationAttributeOption = (await GetSpecificationAttributeOptionsAsync(entity.Id)).FirstOrDefault(s => s.Id == saoId);
                        }
                        if (specificationAttributeOption == null)
                        {
                            debug.AppendLine($"    error specification attribute option == null");
                            break;
                        }
                    }
                    (entityIsImported, errorMessage) = await SaveLocalizedValueAsync(importTemplate, specificationAttributeOption, row);
                    if (!String.IsNullOrWhiteSpace(errorMessage))
                    {
                        debug.AppendLine($"    error (SaveLocalizedValue) '{errorMessage}'");
                    }
                    break;
            }
            // Reached by every branch that breaks, so the trace always ends with this marker when
            // it is logged.
            debug.AppendLine($"    Finish");
            if (showDebugInfo)
            {
                await LogMessageAsync(debug.ToString());
            }
            return (entityIsImported, errorMessage);
        }
    }
}
