/*
 * Sets up AutoMapper maps in both directions between the import manager's domain entities
 * (templates, columns, reports and settings) and their admin models. Each map lists the
 * destination members AutoMapper must skip. All other members are matched by name. A skipped
 * member keeps whatever value the destination already holds, so other code has to set it before or
 * after mapping.
 */
using AutoMapper;
using MelveVo.Plugin.Feed.ImportManager.Domain;
using MelveVo.Plugin.Feed.ImportManager.Models;
using Nop.Core.Infrastructure.Mapper;

namespace MelveVo.Plugin.Feed.ImportManager.Mapper
{
    /// <summary>
    /// Represents AutoMapper configuration for import manager models
    /// </summary>
    public class AdminMapperConfiguration : Profile, IOrderedMapperProfile
    {
        #region Ctor

        /// <summary>
        /// All maps are declared in the constructor, and AutoMapper reads them from the profile
        /// when it builds its configuration.
        /// </summary>
        public AdminMapperConfiguration()
        {
            // Entity to model: the Available* lists, the Remove* flags, CopyImportTemplate,
            // FTPSettings, SheduleSettings and IsRunning are skipped. A newly mapped model
            // therefore holds defaults in these members until they are filled in elsewhere.
            CreateMap<ImportTemplate, ImportTemplateModel>()
                .ForMember(importTemplateModel => importTemplateModel.CustomProperties, mo => mo.Ignore())
                .ForMember(importTemplateModel => importTemplateModel.AvailableColumnDestinations, mo => mo.Ignore())
                .ForMember(importTemplateModel => importTemplateModel.AvailableImportFileTypes, mo => mo.Ignore())
                .ForMember(importTemplateModel => importTemplateModel.AvailableProductKeys, mo => mo.Ignore())
                .ForMember(importTemplateModel => importTemplateModel.AvailableDecimalDelimiters, mo => mo.Ignore())
                .ForMember(importTemplateModel => importTemplateModel.AvailableFileSources, mo => mo.Ignore())
                .ForMember(importTemplateModel => importTemplateModel.AvailableWarehouses, mo => mo.Ignore())
                .ForMember(importTemplateModel => importTemplateModel.AvailableManufacturers, mo => mo.Ignore())
                .ForMember(importTemplateModel => importTemplateModel.AvailableVendors, mo => mo.Ignore())
                .ForMember(importTemplateModel => importTemplateModel.AvailableEntityTypes, mo => mo.Ignore())

                .ForMember(importTemplateModel => importTemplateModel.RemoveRelatedProduct, mo => mo.Ignore())
                .ForMember(importTemplateModel => importTemplateModel.RemoveCrossSellProduct, mo => mo.Ignore())
                .ForMember(importTemplateModel => importTemplateModel.RemoveTags, mo => mo.Ignore())
                .ForMember(importTemplateModel => importTemplateModel.RemoveProductAttributeCombinations, mo => mo.Ignore())
                .ForMember(importTemplateModel => importTemplateModel.RemoveTierPrices, mo => mo.Ignore())
                .ForMember(importTemplateModel => importTemplateModel.CopyImportTemplate, mo => mo.Ignore())
                .ForMember(importTemplateModel => importTemplateModel.FTPSettings, mo => mo.Ignore())
                .ForMember(importTemplateModel => importTemplateModel.SheduleSettings, mo => mo.Ignore())
                .ForMember(importTemplateModel => importTemplateModel.IsRunning, mo => mo.Ignore())
                ;

            // Model to entity: RemoveOldValues, FileSource, DecimalDelimiter, ProductKey,
            // ImportFileType and EntityType are skipped. Mapping a posted model onto an existing
            // template leaves these fields as they were.
            CreateMap<ImportTemplateModel, ImportTemplate>()
                .ForMember(importTemplate => importTemplate.RemoveOldValues, mo => mo.Ignore())
                .ForMember(importTemplate => importTemplate.FileSource, mo => mo.Ignore())
                .ForMember(importTemplate => importTemplate.DecimalDelimiter, mo => mo.Ignore())
                .ForMember(importTemplate => importTemplate.ProductKey, mo => mo.Ignore())
                .ForMember(importTemplate => importTemplate.ImportFileType, mo => mo.Ignore())
                .ForMember(importTemplate => importTemplate.EntityType, mo => mo.Ignore())
                ;

            // ColumnDestination is not copied from the column entity, so the model keeps its
            // default value there.
            CreateMap<ImportColumn, ImportColumnModel>()
                .ForMember(importColumnModel => importColumnModel.ColumnDestination, mo => mo.Ignore())
                ;

            // This map has no exclusions, so every model member whose name matches an entity
            // member overwrites that member on the column.
            CreateMap<ImportColumnModel, ImportColumn>();

            // CreatedOn and ReportLevel are skipped, so a newly built report model holds defaults
            // in both.
            CreateMap<ImportReport, ImportReportModel>()
                .ForMember(importReportModel => importReportModel.CreatedOn, mo => mo.Ignore())
                .ForMember(importReportModel => importReportModel.ReportLevel, mo => mo.Ignore())
                ;
            // ReportLevel is skipped in this direction, so the report keeps its existing value
            // when the model is mapped back.
            CreateMap<ImportReportModel, ImportReport>()
                .ForMember(importReport => importReport.ReportLevel, mo => mo.Ignore())
                ;

            // StoreUrl and IsRegisted are not taken from the stored settings.
            CreateMap<ImportManagerSettings, ImportManagerSettingsModel>()
                .ForMember(managerSettingsModel => managerSettingsModel.StoreUrl, mo => mo.Ignore())
                .ForMember(managerSettingsModel => managerSettingsModel.IsRegisted, mo => mo.Ignore())
                ;
            // Version is skipped, so mapping the settings model back leaves the stored Version
            // unchanged.
            CreateMap<ImportManagerSettingsModel, ImportManagerSettings>()
                .ForMember(importManagerSettings => importManagerSettings.Version, mo => mo.Ignore())
                ;
        }

        #endregion Ctor

        #region Methods

        /// <summary>
        /// Order of this mapper implementation
        /// </summary>
        public int Order => 10;

        #endregion
    }
}
