/*
 * Defines the database table for ImportColumn rows, which map a source column to a destination id.
 * Each row belongs to an ImportTemplate.
 */
using FluentMigrator.Builders.Create.Table;
using MelveVo.Plugin.Feed.ImportManager.Domain;
using Nop.Core.Domain.Customers;
using Nop.Data.Extensions;
using Nop.Data.Mapping.Builders;
using System;

namespace MelveVo.Plugin.Feed.ImportManager.Data
{
    /// <summary>
    /// Represents the import column builder
    /// </summary>
    public class ImportColumnBuilder: NopEntityBuilder<ImportColumn>
    {
        #region Methods

        /// <summary>
        /// Apply entity configuration
        /// </summary>
        /// <param name="table">Create table expression builder</param>
        public override void MapEntity(CreateTableExpressionBuilder table)
        {
            // Both strings are nullable and capped at 100 characters. The cascade rule makes the
            // database delete a template's column rows when the template row is deleted.
            table
                .WithColumn(nameof(ImportColumn.ColumnSource)).AsString(100).Nullable()
                .WithColumn(nameof(ImportColumn.ColumnDestinationId)).AsString(100).Nullable()
                .WithColumn(nameof(ImportColumn.ImportTemplateId)).AsInt32()
                .ForeignKey<ImportTemplate>(onDelete: System.Data.Rule.Cascade);
        }

        #endregion
    }
}
