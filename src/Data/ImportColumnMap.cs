/*
 * Maps ImportColumn rows to the import column table for Entity Framework Core. It sets the key,
 * 100-character limits on the two column strings, and a required link from each column to its
 * template's ImportColumnRecords collection.
 */
using MelveVo.Plugin.Feed.ImportManager.Domain;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Nop.Data.Mapping;

namespace MelveVo.Plugin.Feed.ImportManager.Data
{
    public class ImportColumnMap : NopEntityTypeConfiguration<ImportColumn>
    {
        #region Methods

        public override void Configure(EntityTypeBuilder<ImportColumn> builder)
        {
            builder.ToTable(ImportManagerDefaults.ImportColumnTable);
            builder.HasKey(record => record.Id);

            builder.Property(record => record.ImportTemplateId);
            builder.Property(record => record.ColumnSource)
                .HasMaxLength(100);
            builder.Property(record => record.ColumnDestinationId)
                .HasMaxLength(100);

            // IsRequired makes ImportTemplateId a non-nullable foreign key, so a column cannot be
            // stored without a template.
            builder.HasOne(record => record.ImportTemplate)
                .WithMany(record => record.ImportColumnRecords)
                .HasForeignKey(record => record.ImportTemplateId)
                .IsRequired();

            base.Configure(builder);
        }

        #endregion
    }
}
