using FluentMigrator.Builders.Create.Table;
using MelveVo.Plugin.Feed.ImportManager.Domain;
using Nop.Core.Domain.Customers;
using Nop.Data.Extensions;
using Nop.Data.Mapping.Builders;

namespace MelveVo.Plugin.Feed.ImportManager.Data
{
    /// <summary>
    /// Represents the import report builder
    /// </summary>
    public class ImportReportBuilder: NopEntityBuilder<ImportReport>
    {
        #region Methods

        /// <summary>
        /// Apply entity configuration
        /// </summary>
        /// <param name="table">Create table expression builder</param>
        public override void MapEntity(CreateTableExpressionBuilder table)
        {
            // Deleting an import template cascades to its reports, so removing a template also
            // erases its import history.
            table
                .WithColumn(nameof(ImportReport.ImportTemplateId)).AsInt32()
                .ForeignKey<ImportTemplate>(onDelete: System.Data.Rule.Cascade);
        }

        #endregion
    }
}
