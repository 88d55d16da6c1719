using FluentMigrator.Builders.Create.Table;
using MelveVo.Plugin.Feed.ImportManager.Domain;
using Nop.Core.Domain.Catalog;
using Nop.Data.Extensions;
using Nop.Data.Mapping;
using Nop.Data.Mapping.Builders;
using System;
using System.Collections.Generic;

namespace MelveVo.Plugin.Feed.ImportManager.Data
{
    /// <summary>
    /// Represents a mapping configuration between the plugin's entities and their corresponding names in the database
    /// </summary>
    public class BaseNameCompatibility : INameCompatibility
    {
        #region Properties

        /// <summary>
        /// Gets a dictionary of entities and their corresponding table names
        /// </summary>
        public Dictionary<Type, string> TableNames => new()
        {
            { typeof(ImportTemplate), "ZENDATRA_ImportManager_Template" },
            { typeof(ImportReport), "ZENDATRA_ImportManager_Report" },
            { typeof(ImportColumn), "ZENDATRA_ImportManager_ColumnMapping" }
        };

        /// <summary>
        /// Gets a dictionary of entity's properties and their corresponding column names
        /// </summary>
        public Dictionary<(Type, string), string> ColumnName => new()
        {
        };

        #endregion
    }
}
