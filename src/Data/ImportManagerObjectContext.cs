/*
 * Serves as the plugin's Entity Framework Core context over three mapped tables and drives
 * installing and upgrading them. Install first calls Uninstall, which drops the column, template
 * and report tables and runs the uninstall script. It then runs the create script generated from
 * the model, followed by the install script read from file. UpdateInstallationScript refreshes
 * locale resources and, for version 228, runs a versioned SQL file and then the install script
 * again.
 */
using System.Linq;
using MelveVo.Plugin.Feed.ImportManager.Logger;
using MelveVo.Plugin.Feed.ImportManager.Services;
using Microsoft.EntityFrameworkCore;
using Nop.Core;
using Nop.Core.Infrastructure;
using Nop.Data;
using Nop.Data.Extensions;
using Nop.Services.Plugins;

namespace MelveVo.Plugin.Feed.ImportManager.Data
{
    public class ImportManagerObjectContext : DbContext, IDbContext
    {
        public ImportManagerObjectContext(DbContextOptions<ImportManagerObjectContext> options) : base(options)
        {
        }

        /// <summary>
        /// GenerateCreateScript builds its table statements from this model, so an entity map not
        /// applied here gets no table on install.
        /// </summary>
        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            modelBuilder.ApplyConfiguration(new ImportTemplateMap());
            modelBuilder.ApplyConfiguration(new ImportReportMap());
            modelBuilder.ApplyConfiguration(new ImportColumnMap());
            base.OnModelCreating(modelBuilder);
        }
        
        public virtual DbSet<TEntity> Set<TEntity>() where TEntity : BaseEntity
        {
            return base.Set<TEntity>();
        }

        public virtual string GenerateCreateScript()
        {
            return Database.GenerateCreateScript();
        }

        public virtual IQueryable<TQuery> QueryFromSql<TQuery>(string sql, params object[] parameters) where TQuery : class
        {
            throw new System.NotImplementedException();
        }
       
        public virtual IQueryable<TEntity> EntityFromSql<TEntity>(string sql, params object[] parameters) where TEntity : BaseEntity
        {
            throw new System.NotImplementedException();
        }
       
        /// <summary>
        /// The command runs inside its own transaction, which is committed only after the command
        /// returns; if it throws, the transaction is disposed without being committed.
        /// </summary>
        public virtual int ExecuteSqlCommand(RawSqlString sql, bool doNotEnsureTransaction = false, int? timeout = null, params object[] parameters)
        {
            using (var transaction = Database.BeginTransaction())
            {                
                var result = Database.ExecuteSqlCommand(sql, parameters);                
                transaction.Commit();
                return result;
            }
        }

        public virtual void Detach<TEntity>(TEntity entity) where TEntity : BaseEntity
        {
            throw new System.NotImplementedException();
        }

        #region Utilities

        private void ExecuteInstallSqlScript()
        {
            var fileProvider = EngineContext.Current.Resolve<INopFileProvider>();
            this.ExecuteSqlScriptFromFile(fileProvider.MapPath(ImportManagerDefaults.InstallationScriptPath));
        }

        private void ExecuteUninstallSqlScript()
        {
            var fileProvider = EngineContext.Current.Resolve<INopFileProvider>();
            this.ExecuteSqlScriptFromFile(fileProvider.MapPath(ImportManagerDefaults.UninstallScriptPath));
        }

        #endregion

        public void Install()
        {
            // Dropping first lets Install run over an earlier install without the create script
            // meeting tables that already exist.
            Uninstall();

            this.ExecuteSqlScript(GenerateCreateScript());
            this.ExecuteInstallSqlScript();            
        }

        public void Uninstall()
        {
            // Columns are dropped before templates because each column holds a required foreign
            // key to its template.
            this.DropPluginTable(ImportManagerDefaults.ImportColumnTable);
            this.DropPluginTable(ImportManagerDefaults.ImportTemplateTable);
            this.DropPluginTable(ImportManagerDefaults.ImportReportTable);

            this.ExecuteUninstallSqlScript();
        }


        public void UpdateInstallationScript(int version)
        {
            var locResources = new InstallLocaleResources("Import manager", false);
            locResources.Update();

            var fileProvider = EngineContext.Current.Resolve<INopFileProvider>();
            // For any other version, only the locale resources are refreshed.
            if (version == 228)
            {
                this.ExecuteSqlScriptFromFile(fileProvider.MapPath("Plugins/MelveVo.Feed.ImportManager/Files/Data/installation.228.sql"));
                this.ExecuteInstallSqlScript();
            }
        }
    }
}
