using Nop.Core;
using System.Text;

namespace MelveVo.Plugin.Feed.ImportManager.Domain
{
    /// <summary>
    /// Represents the import template
    /// </summary>
    public class ImportTemplate : BaseEntity
    {
        /// <summary>
        /// Gets or sets the import file type identifier
        /// </summary>
        public int ImportFileTypeId { get; set; }

        /// <summary>
        /// Gets or sets the entity typeidentifier
        /// </summary>
        public int EntityTypeId { get; set; }

        /// <summary>
        /// Gets or sets the encoding identifier
        /// </summary>
        public int EncodingId { get; set; }

        /// <summary>
        /// Gets or sets the import action identifier
        /// </summary>
        public int ImportActionId { get; set; }

        /// <summary>
        /// Gets or sets the name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the product key identifier
        /// </summary>
        public int ProductKeyId { get; set; }

        /// <summary>
        /// Gets or sets the warehouse identifier
        /// </summary>
        public int WarehouseId { get; set; }

        /// <summary>
        /// Gets or sets the manufacturer identifier
        /// </summary>
        public int ManufacturerId { get; set; }

        /// <summary>
        /// Gets or sets the vendor identifier
        /// </summary>
        public int VendorId { get; set; }

        /// <summary>
        /// Gets or sets the admin comment
        /// </summary>
        public string AdminComment { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether first row should be skipped
        /// </summary>
        public bool SkipFirstLine { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether product attributes should be removed
        /// </summary>
        public bool RemoveProductAttributes { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether product attribute values should be removed
        /// </summary>
        public bool RemoveProductAttributeValues { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether product specifications should be removed
        /// </summary>
        public bool RemoveProductSpecifications { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether product specification options should be removed
        /// </summary>
        public bool RemoveProductSpecificationOptions { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether pictures should be removed
        /// </summary>
        public bool RemovePictures { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether associated picture should be removed
        /// </summary>
        public bool RemoveAssociatedPicture { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether categories should be removed
        /// </summary>
        public bool RemoveCategories { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether manufacturers should be removed
        /// </summary>
        public bool RemoveManufacturers { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether old values should be removed (attribute, speification, manufacturer, category, pictures)
        /// </summary>
        public bool RemoveOldValues { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether specifications should be updated
        /// </summary>
        public bool UpdateExistingSpecifications { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether new specifications options should be added
        /// </summary>
        public bool AddNewSpecificationOption { get; set; }

        /// <summary>
        /// Gets or sets the column delimiter
        /// </summary>
        public string ColumnDelimiter { get; set; }

        /// <summary>
        /// Gets or sets the field enclosure
        /// </summary>
        public string FieldEnclosure { get; set; }

        /// <summary>
        /// Gets or sets the decimal delimiter identifier
        /// </summary>
        public int DecimalDelimiterId { get; set; }

        /// <summary>
        /// Gets or sets the date time format
        /// </summary>
        public string DateTimeFormat { get; set; }

        /// <summary>
        /// Gets or sets whether enable import backup files
        /// </summary>
        public bool EnableBackUp { get; set; }

        /// <summary>
        /// Gets or sets the import backup folder
        /// </summary>
        public string BackupFolder { get; set; }

        /// <summary>
        /// Gets or sets the import file source identifier
        /// </summary>
        public int FileSourceId { get; set; }

        /// <summary>
        /// Gets or sets the import folder
        /// </summary>
        public string FileFolder { get; set; }

        /// <summary>
        /// Gets or sets the import url
        /// </summary>
        public string FileUrl { get; set; }

        /// <summary>
        /// Gets or sets the ftp file mask
        /// </summary>
        public string FileMaskFTP { get; set; }

        /// <summary>
        /// Gets or sets the ftp settings XML
        /// </summary>
        public string FTPSettingsXML { get; set; }

        /// <summary>
        /// Gets or sets whether enable scheduler
        /// </summary>
        public bool EnableScheduler { get; set; }

        /// <summary>
        /// Gets or sets the sheduler settings XML
        /// </summary>
        public string SheduleSettingsXML { get; set; }

        /// <summary>
        /// Gets or sets the import file type
        /// </summary>
        public ImportFileType ImportFileType
        {
            // Each enum property in this class is a view over its integer Id property. Setting
            // either one changes the other. Casts are unchecked: a stored number outside the enum
            // reads back as an undefined value, not an error. A new template has every Id at 0, so
            // each enum property starts as the member whose value is 0.
            get => (ImportFileType)ImportFileTypeId;
            set => ImportFileTypeId = (int)value;
        }

        /// <summary>
        /// Gets or sets the entity type
        /// </summary>
        public EntityType EntityType
        {
            // IsProductTemplate checks this value against a fixed list. An undefined or unlisted
            // number counts as a non-product template.
            get => (EntityType)EntityTypeId;
            set => EntityTypeId = (int)value;
        }

        /// <summary>
        /// Gets or sets the product key
        /// </summary>
        public ProductKey ProductKey
        {
            // The stored number must match a ProductKey member for the key to be read back
            // meaningfully. No range check happens here.
            get => (ProductKey)ProductKeyId;
            set => ProductKeyId = (int)value;
        }

        /// <summary>
        /// Gets or sets the decimal delimiter
        /// </summary>
        public DecimalDelimiter DecimalDelimiter
        {
            // Stored as a number like the other enum views. Changing the member values of
            // DecimalDelimiter would change the meaning of rows already saved.
            get => (DecimalDelimiter)DecimalDelimiterId;
            set => DecimalDelimiterId = (int)value;
        }

        /// <summary>
        /// Gets or sets the file source
        /// </summary>
        public FileSource FileSource
        {
            // Same rule as the other enum views. Existing rows keep their old number, so
            // renumbering FileSource members changes which source they point to.
            get => (FileSource)FileSourceId;
            set => FileSourceId = (int)value;
        }

        /// <summary>
        /// Gets or sets the encoding
        /// </summary>
        public EncodingAdjustment Encoding
        {
            // Despite the name and the System.Text import, this is an EncodingAdjustment enum
            // value backed by EncodingId, not a System.Text.Encoding instance.
            get => (EncodingAdjustment)EncodingId;
            set => EncodingId = (int)value;
        }
        /// <summary>
        /// Gets or sets the import action
        /// </summary>
        public ImportAction ImportAction
        {
            // Backed by ImportActionId. Reordering or renumbering ImportAction members silently
            // changes the action of saved templates.
            get => (ImportAction)ImportActionId;
            set => ImportActionId = (int)value;
        }
    }
}
