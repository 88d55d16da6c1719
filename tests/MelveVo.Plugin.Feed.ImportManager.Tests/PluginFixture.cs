using MelveVo.Plugin.Feed.ImportManager;
using MelveVo.Plugin.Feed.ImportManager.Domain;
using MelveVo.Plugin.Feed.ImportManager.Helpers;
using MelveVo.Plugin.Feed.ImportManager.Services;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Nop.Core.Infrastructure;
using Nop.Services.Installation;
using Nop.Web.Framework.Infrastructure.Extensions;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MelveVo.Plugin.Feed.ImportManager.Tests;

/// <summary>
/// Joins the stand-in's services and the plug-in in one container, as the host does, and installs the plug-in
/// </summary>
public class PluginFixture : IAsyncLifetime
{
    public string WebRoot { get; } = Directory.CreateTempSubdirectory("importmanager-").FullName;

    public async Task InitializeAsync()
    {
        var configuration = new ConfigurationBuilder().Build();
        var services = new ServiceCollection();
        services.AddLogging();
        services.AddNopStandIn(configuration, WebRoot, typeof(ImportManagerPlugin).Assembly);
        services.BuildServiceProvider().UseNopEngine();

        await EngineContext.Current.Resolve<IInstallationService>().InstallRequiredDataAsync("http://127.0.0.1/");
        await EngineContext.Current.Resolve<ImportManagerPlugin>().InstallAsync();
    }

    public Task DisposeAsync()
    {
        Directory.Delete(WebRoot, true);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Inserts a template with its column mappings (source, destination)
    /// </summary>
    public async Task<ImportTemplate> CreateTemplateAsync(ImportTemplate template, params (string Source, string Destination)[] columns)
    {
        var importManagerService = EngineContext.Current.Resolve<IImportManagerService>();
        await importManagerService.InsertImportTemplateAsync(template);
        foreach (var (source, destination) in columns)
            await importManagerService.InsertImportColumnAsync(new ImportColumn { ImportTemplateId = template.Id, ColumnSource = source, ColumnDestinationId = destination });

        return template;
    }

    /// <summary>
    /// Puts a file where the Edit page's upload leaves it
    /// </summary>
    public void Upload(ImportTemplate template, string content)
    {
        var folder = Path.Combine(WebRoot, "Plugins", "MelveVo.ImportManager", "Import");
        Directory.CreateDirectory(folder);
        File.WriteAllText(Path.Combine(folder, UploadZipFileHelper.CreateImportFileName(template)), content);
    }

    public async Task<IList<ImportReport>> ReportsAsync(ImportTemplate template) =>
        await EngineContext.Current.Resolve<IImportManagerService>().GetAllImportReportsAsync(importTemplatetId: template.Id);
}

[CollectionDefinition(nameof(PluginCollection))]
public class PluginCollection : ICollectionFixture<PluginFixture>
{
}
