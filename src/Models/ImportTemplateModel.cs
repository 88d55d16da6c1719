/*
 * Backs the admin edit form and the list grid of an import template: its stored settings, the
 * option lists for each choice, and state shown only in the grid. Choices backed by the Domain
 * enums travel as int ids, so an unbound id is 0; some enums define 0 as a member, and others
 * leave it for All in filters. Nested models carry the FTP and schedule settings kept as XML, the
 * copy dialog and the search filters.
 */
using System.Collections.Generic;
using Microsoft.AspNetCore.Mvc.Rendering;
using Nop.Web.Framework.Models;
using Nop.Web.Framework.Mvc.ModelBinding;

namespace MelveVo.Plugin.Feed.ImportManager.Models
{
    /// <summary>
    /// Represents import template model
    /// </summary>
    public partial record ImportTemplateModel : BaseNopEntityModel
    {
        #region Ctor

        /// <summary>
        /// Every list and nested model is created here so views and model binding can use them
        /// without null checks. The lists stay empty until the code preparing the model fills them,
        /// and assigning null to one later removes that guarantee.
        /// </summary>
        public ImportTemplateModel()
        {
            AvailableEncodings = new List<SelectListItem>();
            AvailableImportActions = new List<SelectListItem>();
            AvailableEntityTypes = new List<SelectListItem>();
            AvailableImportFileTypes = new List<SelectListItem>();
            AvailableProductKeys = new List<SelectListItem>();
            AvailableColumnDestinations = new List<SelectListItem>();
            AvailableWarehouses = new List<SelectListItem>();
            AvailableManufacturers = new List<SelectListItem>();
            AvailableVendors = new List<SelectListItem>();
            AvailableDecimalDelimiters = new List<SelectListItem>();
            AvailableFileSources = new List<SelectListItem>();
            BackupFiles = new List<string>();
            CopyImportTemplate = new CopyImportTemplateModel();
            ImportTemplateSearchModel = new ImportTemplateSearchModel();
            FTPSettings = new FTPSettingsModel();
            SheduleSettings = new SheduleSettingsModel();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Holds an ImportFileType value from 1 (CSV) to 4 (XML); 0 is not a member and stands for
        /// All only in filters.
        /// </summary>
        [NopResourceDisplayName("Admin.MelveVo.Plugin.Feed.ImportManager.ImportTemplate.Fields.ImportFileType")]
        public int ImportFileTypeId { get; set; }

        /// <summary>
        /// Holds an EntityType value from 1 (Product) to 31
        /// (LocalizedSpecificationAttributeOption); the grid shows its text through the separate
        /// EntityType string.
        /// </summary>
        [NopResourceDisplayName("Admin.MelveVo.Plugin.Feed.ImportManager.ImportTemplate.Fields.EntityType")]
        public int EntityTypeId { get; set; }

        /// <summary>
        /// EncodingAdjustment value; an unset 0 means UTF8.
        /// </summary>
        [NopResourceDisplayName("Admin.MelveVo.Plugin.Feed.ImportManager.ImportTemplate.Fields.Encoding")]
        public int EncodingId { get; set; }

        /// <summary>
        /// ImportAction value; an unset 0 means InsertOrUpdate.
        /// </summary>
        [NopResourceDisplayName("Admin.MelveVo.Plugin.Feed.ImportManager.ImportTemplate.Fields.ImportAction")]
        public int ImportActionId { get; set; }

        [NopResourceDisplayName("Admin.MelveVo.Plugin.Feed.ImportManager.ImportTemplate.Fields.Name")]
        public string Name { get; set; }

        /// <summary>
        /// ProductKey value naming the field rows are matched by: 0 is Id, 1 Sku, and so on up to 4
        /// Name.
        /// </summary>
        [NopResourceDisplayName("Admin.MelveVo.Plugin.Feed.ImportManager.ImportTemplate.Fields.ProductKey")]
        public int ProductKeyId { get; set; }

        [NopResourceDisplayName("Admin.MelveVo.Plugin.Feed.ImportManager.ImportTemplate.Fields.Warehouse")]
        public int WarehouseId { get; set; }

        [NopResourceDisplayName("Admin.MelveVo.Plugin.Feed.ImportManager.ImportTemplate.Fields.Manufacturer")]
        public int ManufacturerId { get; set; }

        [NopResourceDisplayName("Admin.MelveVo.Plugin.Feed.ImportManager.ImportTemplate.Fields.Vendor")]
        public int VendorId { get; set; }

        [NopResourceDisplayName("Admin.MelveVo.Plugin.Feed.ImportManager.ImportTemplate.Fields.AdminComment")]
        public string AdminComment { get; set; }

        [NopResourceDisplayName("Admin.MelveVo.Plugin.Feed.ImportManager.ImportTemplate.Fields.SkipFirstLine")]
        public bool SkipFirstLine { get; set; }

        [NopResourceDisplayName("Admin.MelveVo.Plugin.Feed.ImportManager.ImportTemplate.Fields.RemoveProductAttributes")]
        public bool RemoveProductAttributes { get; set; }

        [NopResourceDisplayName("Admin.MelveVo.Plugin.Feed.ImportManager.ImportTemplate.Fields.RemoveProductAttributeValues")]
        public bool RemoveProductAttributeValues { get; set; }

        [NopResourceDisplayName("Admin.MelveVo.Plugin.Feed.ImportManager.ImportTemplate.Fields.RemoveProductSpecifications")]
        public bool RemoveProductSpecifications { get; set; }

        [NopResourceDisplayName("Admin.MelveVo.Plugin.Feed.ImportManager.ImportTemplate.Fields.RemoveProductSpecificationOptions")]
        public bool RemoveProductSpecificationOptions { get; set; }

        [NopResourceDisplayName("Admin.MelveVo.Plugin.Feed.ImportManager.ImportTemplate.Fields.RemovePictures")]
        public bool RemovePictures { get; set; }

        [NopResourceDisplayName("Admin.MelveVo.Plugin.Feed.ImportManager.ImportTemplate.Fields.RemoveAssociatedPicture")]
        public bool RemoveAssociatedPicture { get; set; }

        [NopResourceDisplayName("Admin.MelveVo.Plugin.Feed.ImportManager.ImportTemplate.Fields.RemoveCategories")]
        public bool RemoveCategories { get; set; }

        [NopResourceDisplayName("Admin.MelveVo.Plugin.Feed.ImportManager.ImportTemplate.Fields.RemoveManufacturers")]
        public bool RemoveManufacturers { get; set; }

        [NopResourceDisplayName("Admin.MelveVo.Plugin.Feed.ImportManager.ImportTemplate.Fields.RemoveTags")]
        public bool RemoveTags { get; set; }

        [NopResourceDisplayName("Admin.MelveVo.Plugin.Feed.ImportManager.ImportTemplate.Fields.RemoveTierPrices")]
        public bool RemoveTierPrices { get; set; }

        [NopResourceDisplayName("Admin.MelveVo.Plugin.Feed.ImportManager.ImportTemplate.Fields.RemoveProductAttributeCombinations")]
        public bool RemoveProductAttributeCombinations { get; set; }

        [NopResourceDisplayName("Admin.MelveVo.Plugin.Feed.ImportManager.ImportTemplate.Fields.RemoveRelatedProduct")]
        public bool RemoveRelatedProduct { get; set; }

        [NopResourceDisplayName("Admin.MelveVo.Plugin.Feed.ImportManager.ImportTemplate.Fields.RemoveCrossSellProduct")]
        public bool RemoveCrossSellProduct { get; set; }

        [NopResourceDisplayName("Admin.MelveVo.Plugin.Feed.ImportManager.ImportTemplate.Fields.UpdateExistingSpecifications")]
        public bool UpdateExistingSpecifications { get; set; }

        [NopResourceDisplayName("Admin.MelveVo.Plugin.Feed.ImportManager.ImportTemplate.Fields.AddNewSpecificationOption")]
        public bool AddNewSpecificationOption { get; set; }

        /// <summary>
        /// CsvFileReader reads it as follows: null or empty gives a comma, the two characters \t or
        /// the word tab in any case give a tab character, and any other text is used whole, so a
        /// delimiter such as ";;" splits only on that exact sequence.
        /// </summary>
        [NopResourceDisplayName("Admin.MelveVo.Plugin.Feed.ImportManager.ImportTemplate.Fields.ColumnDelimiter")]
        public string ColumnDelimiter { get; set; }

        /// <summary>
        /// Only the first character is used, and null or empty means a double quote, so "''" acts
        /// as a single quote. Inside an enclosed field, a doubled enclosure stands for one literal
        /// character.
        /// </summary>
        [NopResourceDisplayName("Admin.MelveVo.Plugin.Feed.ImportManager.ImportTemplate.Fields.FieldEnclosure")]
        public string FieldEnclosure { get; set; }

        /// <summary>
        /// DecimalDelimiter value: 0 is Dot and 1 is Comma.
        /// </summary>
        [NopResourceDisplayName("Admin.MelveVo.Plugin.Feed.ImportManager.ImportTemplate.Fields.DecimalDelimiter")]
        public int DecimalDelimiterId { get; set; }

        [NopResourceDisplayName("Admin.MelveVo.Plugin.Feed.ImportManager.ImportTemplate.Fields.DateTimeFormat")]
        public string DateTimeFormat { get; set; }

        [NopResourceDisplayName("Admin.MelveVo.Plugin.Feed.ImportManager.ImportTemplate.Fields.EnableBackUp")]
        public bool EnableBackUp { get; set; }

        [NopResourceDisplayName("Admin.MelveVo.Plugin.Feed.ImportManager.ImportTemplate.Fields.BackupFolder")]
        public string BackupFolder { get; set; }

        /// <summary>
        /// FileSource value from 0 (UploadFile) to 4 (FTP). FileFolder, FileUrl and FileMaskFTP
        /// hold the location details whose names match Folder, URL and FTP, and FTPSettings holds
        /// the FTP connection.
        /// </summary>
        [NopResourceDisplayName("Admin.MelveVo.Plugin.Feed.ImportManager.ImportTemplate.Fields.FileSource")]
        public int FileSourceId { get; set; }

        [NopResourceDisplayName("Admin.MelveVo.Plugin.Feed.ImportManager.ImportTemplate.Fields.FileFolder")]
        public string FileFolder { get; set; }

        [NopResourceDisplayName("Admin.MelveVo.Plugin.Feed.ImportManager.ImportTemplate.Fields.FileUrl")]
        public string FileUrl { get; set; }

        [NopResourceDisplayName("Admin.MelveVo.Plugin.Feed.ImportManager.ImportTemplate.Fields.FileMaskFTP")]
        public string FileMaskFTP { get; set; }

        /// <summary>
        /// The schedule's days and times are in SheduleSettings; when saved through
        /// AddSheduleSettings they are trimmed, blanks are dropped and duplicates removed.
        /// </summary>
        [NopResourceDisplayName("Admin.MelveVo.Plugin.Feed.ImportManager.ImportTemplate.Fields.EnableScheduler")]
        public bool EnableScheduler { get; set; }

        [NopResourceDisplayName("Admin.MelveVo.Plugin.Feed.ImportManager.ImportTemplate.Fields.BackupFiles")]
        public IList<string> BackupFiles { get; set; }

        //list grid: localized enum texts, state of the template and its last report

        [NopResourceDisplayName("Admin.MelveVo.Plugin.Feed.ImportManager.ImportTemplate.Fields.ImportFileType")]
        public string ImportFileType { get; set; }

        /// <summary>
        /// Display text for the grid, kept apart from EntityTypeId although it shares that
        /// property's resource key; ImportFileType above works the same way.
        /// </summary>
        [NopResourceDisplayName("Admin.MelveVo.Plugin.Feed.ImportManager.ImportTemplate.Fields.EntityType")]
        public string EntityType { get; set; }

        public bool IsRunning { get; set; }

        [NopResourceDisplayName("Admin.MelveVo.Plugin.Feed.ImportManager.ImportReport.Fields.FullMessage")]
        public string FullMessage { get; set; }

        public string GenerateHTML { get; set; }

        /// <summary>
        /// Options for the select inputs that set the id properties above, such as
        /// AvailableEntityTypes for EntityTypeId.
        /// </summary>
        public IList<SelectListItem> AvailableEncodings { get; set; }

        public IList<SelectListItem> AvailableImportActions { get; set; }

        public IList<SelectListItem> AvailableEntityTypes { get; set; }

        public IList<SelectListItem> AvailableImportFileTypes { get; set; }

        public IList<SelectListItem> AvailableProductKeys { get; set; }

        public IList<SelectListItem> AvailableColumnDestinations { get; set; }

        public IList<SelectListItem> AvailableWarehouses { get; set; }

        public IList<SelectListItem> AvailableManufacturers { get; set; }

        public IList<SelectListItem> AvailableVendors { get; set; }

        public IList<SelectListItem> AvailableDecimalDelimiters { get; set; }

        public IList<SelectListItem> AvailableFileSources { get; set; }

        public CopyImportTemplateModel CopyImportTemplate { get; set; }

        public ImportTemplateSearchModel ImportTemplateSearchModel { get; set; }

        /// <summary>
        /// Kept on the template as XML; a round trip through AddFTPSettings and GetFTPSettings
        /// keeps every field, and null strings come back as empty strings.
        /// </summary>
        public FTPSettingsModel FTPSettings { get; set; }

        public SheduleSettingsModel SheduleSettings { get; set; }

        #endregion
    }
}
