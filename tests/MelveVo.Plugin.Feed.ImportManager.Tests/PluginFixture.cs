using MelveVo.Plugin.Feed.ImportManager;
using MelveVo.Plugin.Feed.ImportManager.Domain;
using MelveVo.Plugin.Feed.ImportManager.Helpers;
using MelveVo.Plugin.Feed.ImportManager.Services;
using System.Net;
using Microsoft.AspNetCore.Builder;
using Nop.Core.Infrastructure;
using Nop.Web;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MelveVo.Plugin.Feed.ImportManager.Tests;

/// <summary>
/// Starts the stand-in site in-process on a loopback port once for the whole run (it seeds and installs the plug-in);
/// EngineContext.Current then resolves from the site's services
/// </summary>
public class PluginFixture : IAsyncLifetime
{
    private WebApplication _app;

    /// <summary>Content root of the site, where INopFileProvider.MapPath("~/...") points</summary>
    public string WebRoot { get; } = Directory.CreateTempSubdirectory("importmanager-").FullName;

    /// <summary>The site's address, with a trailing '/'</summary>
    public string BaseUrl { get; private set; }

    /// <summary>Client of the site: cookies kept, redirects not followed</summary>
    public HttpClient Client { get; private set; }

    public async Task InitializeAsync()
    {
        _app = await NopWebHost.StartAsync(new[] { "--urls", "http://127.0.0.1:0" }, WebRoot);
        // Exactly one trailing '/' is kept, so relative request paths resolve under the base and
        // tests can build URLs by concatenation.
        BaseUrl = _app.Urls.First().TrimEnd('/') + "/";
        // Not following redirects lets tests assert the 302 returned by form posts. The cookie
        // container carries session cookies between requests.
        Client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = false })
        {
            BaseAddress = new Uri(BaseUrl)
        };
    }

    public async Task DisposeAsync()
    {
        Client?.Dispose();
        if (_app != null)
        {
            await _app.StopAsync();
            await _app.DisposeAsync();
        }

        // Removes the temporary content root and everything the tests wrote under it.
        Directory.Delete(WebRoot, true);
    }

    /// <summary>
    /// Inserts a template with its column mappings (source, destination)
    /// </summary>
    public async Task<ImportTemplate> CreateTemplateAsync(ImportTemplate template, params (string Source, string Destination)[] columns)
    {
        var importManagerService = EngineContext.Current.Resolve<IImportManagerService>();
        // The template is inserted first so that its Id is set before the columns refer to it.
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

/// <summary>
/// Test classes in this collection share one PluginFixture, so the site starts only once.
/// </summary>
[CollectionDefinition(nameof(PluginCollection))]
public class PluginCollection : ICollectionFixture<PluginFixture>
{
}
