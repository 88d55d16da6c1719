/*
 * Maps the import template entity to its table, keyed by Id. It caps the length of the text
 * columns and excludes several properties from storage. The plugin's settings are applied before
 * the base configuration runs, in the same order as the report mapping.
 */
using MelveVo.Plugin.Feed.ImportManager.Domain;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Nop.Data.Mapping;

namespace MelveVo.Plugin.Feed.ImportManager.Data
{
    /// <summary>
    /// Represents an ImportTemplate mapping configuration
    /// </summary>
    public class ImportTemplateMap : NopEntityTypeConfiguration<ImportTemplate>
    {
        #region Methods

        public override void Configure(EntityTypeBuilder<ImportTemplate> builder)
        {
            builder.ToTable(MelveVoImportManagerDefaults.ImportTemplateTable);
            builder.HasKey(importtemplate => importtemplate.Id);

            // HasMaxLength sets the column size, so a longer value can be rejected by the database
            // when it is saved.
            builder.Property(importtemplate => importtemplate.Name).HasMaxLength(100);
            // The column delimiter may hold up to three characters, while FieldEnclosure below is
            // capped at a single character.
            builder.Property(importtemplate => importtemplate.ColumnDelimiter).HasMaxLength(3);
            builder.Property(importtemplate => importtemplate.DateTimeFormat).HasMaxLength(25);
            builder.Property(importtemplate => importtemplate.FieldEnclosure).HasMaxLength(1);
            // FileFolder, FileUrl and BackupFolder share the same 400-character cap.
            builder.Property(importtemplate => importtemplate.FileFolder).HasMaxLength(400);
            builder.Property(importtemplate => importtemplate.FileUrl).HasMaxLength(400);
            builder.Property(importtemplate => importtemplate.FileMaskFTP).HasMaxLength(100);
            builder.Property(importtemplate => importtemplate.BackupFolder).HasMaxLength(400);


            // Each of these seven properties gets no column, so whatever they hold is not written
            // to the table and is not loaded back with the entity.
            builder.Ignore(importtemplate => importtemplate.Encoding);
            builder.Ignore(importtemplate => importtemplate.ImportFileType);
            builder.Ignore(importtemplate => importtemplate.EntityType);
            builder.Ignore(importtemplate => importtemplate.ProductKey);
            builder.Ignore(importtemplate => importtemplate.DecimalDelimiter);
            builder.Ignore(importtemplate => importtemplate.FileSource);
            builder.Ignore(importtemplate => importtemplate.ImportAction);

            base.Configure(builder);
        }

        #endregion
    }
}
