/*
 * Maps the import report entity to its table through Entity Framework Core's fluent configuration,
 * keyed by Id. Each report belongs to exactly one import template, whose ImportReportRecords
 * collection is the other side of the link. The plugin's own settings are applied before the base
 * configuration runs.
 */
using MelveVo.Plugin.Feed.ImportManager.Domain;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Nop.Data.Mapping;

namespace MelveVo.Plugin.Feed.ImportManager.Data
{
    /// <summary>
    /// Represents an importrecord mapping configuration
    /// </summary>
    public class ImportReportMap : NopEntityTypeConfiguration<ImportReport>
    {
        #region Methods

        public override void Configure(EntityTypeBuilder<ImportReport> builder)
        {
            builder.ToTable(MelveVoImportManagerDefaults.ImportReportTable);
            builder.HasKey(importrecord => importrecord.Id);

            builder.Property(importrecord => importrecord.ImportTemplateId);
            builder.Property(importrecord => importrecord.ReportLevelId);
            builder.Property(importrecord => importrecord.CreatedOnUtc);
            builder.Property(importrecord => importrecord.FullMessage);
            // ReportLevel gets no column, so the level is stored only through ReportLevelId.
            builder.Ignore(importrecord => importrecord.ReportLevel);

            // IsRequired makes ImportTemplateId a non-nullable foreign key, so a report can't be
            // saved without a template, and EF Core's default for a required link is cascade
            // delete.
            builder.HasOne(importrecord => importrecord.ImportTemplate)
                       .WithMany(importtemplate => importtemplate.ImportReportRecords)
                       .HasForeignKey(importrecord => importrecord.ImportTemplateId)
                       .IsRequired();

            base.Configure(builder);
        }

        #endregion
    }
}
