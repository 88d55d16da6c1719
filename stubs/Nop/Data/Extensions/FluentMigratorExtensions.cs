// Stand-in for nopCommerce 4.60 (Nop.Data): FluentMigrator helpers.
using System.Data;
using FluentMigrator.Builders.Create.Table;
using Nop.Core;
using Nop.Data.Mapping;

namespace Nop.Data.Extensions
{
    /// <summary>
    /// FluentMigrator extensions
    /// </summary>
    public static class FluentMigratorExtensions
    {
        #region Utilities

        /// <summary>
        /// Get the table name of the type: from the INameCompatibility implementations of the loaded assemblies, else the type name
        /// </summary>
        private static string GetTableName(Type type)
        {
            var tableName = AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(assembly =>
                {
                    try
                    {
                        return assembly.GetTypes();
                    }
                    catch (System.Reflection.ReflectionTypeLoadException exception)
                    {
                        return exception.Types.Where(t => t != null).ToArray();
                    }
                })
                .Where(t => typeof(INameCompatibility).IsAssignableFrom(t) && t.IsClass && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null)
                .Select(t => ((INameCompatibility)Activator.CreateInstance(t)).TableNames)
                .Select(names => names.TryGetValue(type, out var name) ? name : null)
                .FirstOrDefault(name => name != null);

            return tableName ?? type.Name;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Specifies a foreign key (and an index on the column)
        /// </summary>
        /// <typeparam name="TPrimary">Primary entity type</typeparam>
        /// <param name="column">The foreign key column</param>
        /// <param name="primaryTableName">The primary table name; null to get it from the entity type</param>
        /// <param name="primaryColumnName">The primary table's column name; null for "Id"</param>
        /// <param name="onDelete">Behavior for DELETEs</param>
        public static ICreateTableColumnOptionOrForeignKeyCascadeOrWithColumnSyntax ForeignKey<TPrimary>(this ICreateTableColumnOptionOrWithColumnSyntax column,
            string primaryTableName = null, string primaryColumnName = null, Rule onDelete = Rule.Cascade) where TPrimary : BaseEntity
        {
            if (string.IsNullOrEmpty(primaryTableName))
                primaryTableName = GetTableName(typeof(TPrimary));

            if (string.IsNullOrEmpty(primaryColumnName))
                primaryColumnName = nameof(BaseEntity.Id);

            return column.Indexed().ForeignKey(primaryTableName, primaryColumnName).OnDelete(onDelete);
        }

        #endregion
    }
}
