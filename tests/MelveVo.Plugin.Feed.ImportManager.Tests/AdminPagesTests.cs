/*
 * Drives the import manager plug-in's admin controller end to end: each test sends real HTTP
 * requests through the shared fixture's client, then checks the returned HTML or JSON and reads
 * the resulting state back through the resolved service and repositories. Helpers build
 * URL-encoded forms, post to the JSON grid actions and parse the root element, pick input tags out
 * of rendered pages, and assert redirects by status and Location. The fixture and database are
 * shared by the whole collection, so tests give their templates distinct names, and tests that
 * change settings or permission mappings restore them in finally blocks.
 */
using System.Net;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;
using System.Text.RegularExpressions;
using MelveVo.Plugin.Feed.ImportManager.Domain;
using MelveVo.Plugin.Feed.ImportManager.Logger;
using MelveVo.Plugin.Feed.ImportManager.Services;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Security;
using Nop.Core.Infrastructure;
using Nop.Data;
using Nop.Services.Configuration;
using Nop.Services.Customers;
using Xunit;

namespace MelveVo.Plugin.Feed.ImportManager.Tests;

/// <summary>
/// The plug-in's admin pages and JSON actions, through HTTP against the site
/// </summary>
[Collection(nameof(PluginCollection))]
public class AdminPagesTests
{
    /// <summary>
    /// Relative path, so joined with an action it resolves against the client's base address; the
    /// server's Location headers come back in the rooted "/Admin/ImportManager/..." form that the
    /// redirect assertions compare.
    /// </summary>
    private const string URL = "Admin/ImportManager/";

    private readonly PluginFixture _fixture;

    public AdminPagesTests(PluginFixture fixture) => _fixture = fixture;

    /// <summary>
    /// Resolved from the engine's container on each access instead of being held in a field.
    /// </summary>
    private static IImportManagerService Service => EngineContext.Current.Resolve<IImportManagerService>();

    /// <summary>
    /// Duplicate keys are kept in order, which lets a test post several values for one field, such
    /// as two schedule days or two selectedIds.
    /// </summary>
    private static FormUrlEncodedContent Form(params (string Key, string Value)[] fields) =>
        new(fields.Select(field => new KeyValuePair<string, string>(field.Key, field.Value)));

    /// <summary>
    /// A non-success status throws before parsing, so every call through this helper also asserts
    /// that the action answered 2xx.
    /// </summary>
    private async Task<JsonElement> PostJsonAsync(string action, params (string Key, string Value)[] fields)
    {
        var response = await _fixture.Client.PostAsync(URL + action, Form(fields));
        response.EnsureSuccessStatusCode();
        return JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement;
    }

    /// <summary>
    /// Only a 302 passes; the Location header is compared by its original string, so a rooted
    /// relative path matches as written, and a missing header gives null and fails.
    /// </summary>
    private static void AssertRedirect(HttpResponseMessage response, string location)
    {
        Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
        Assert.Equal(location, response.Headers.Location?.OriginalString);
    }

    /// <summary>Gets the input tag named so (and having the value, when given) from a page</summary>
    private static string Input(string html, string name, string value = null) =>
        Regex.Matches(html, "<input[^>]*>").Select(match => match.Value)
            .First(tag => tag.Contains($"name=\"{name}\"") && (value == null || tag.Contains($"value=\"{value}\"")));

    /// <summary>
    /// Reads up to 100 mappings through the ImportColumnList grid; the destination is read as a
    /// string and is null for a column with no destination, as the assertion with title shows.
    /// </summary>
    private async Task<IList<(int Id, string Source, string Destination)>> ColumnsAsync(int templateId)
    {
        var json = await PostJsonAsync("ImportColumnList", ("ImportTemplateId", templateId.ToString()), ("Start", "0"), ("Length", "100"));
        return json.GetProperty("Data").EnumerateArray()
            .Select(column => (column.GetProperty("Id").GetInt32(), column.GetProperty("ColumnSource").GetString(), column.GetProperty("ColumnDestinationId").GetString()))
            .ToList();
    }

    [Fact]
    public async Task ListPageShowsAndGridFiltersByEntityType()
    {
        await _fixture.CreateTemplateAsync(new ImportTemplate { Name = "list manufacturers", EntityType = EntityType.Manufacturer, ImportFileType = ImportFileType.CSV });
        await _fixture.CreateTemplateAsync(new ImportTemplate { Name = "list categories", EntityType = EntityType.Category, ImportFileType = ImportFileType.CSV });

        // Only the grid's container is checked on the rendered page; its rows come from the JSON
        // post below.
        Assert.Contains("id=\"templates-grid\"", await _fixture.Client.GetStringAsync(URL + "List"));
        // The grid echoes Draw back as the string "3"; EntityTypeId carries the enum's integer
        // value, so the category template must be filtered out.
        var json = await PostJsonAsync("List", ("Draw", "3"), ("Start", "0"), ("Length", "100"), ("EntityTypeId", ((int)EntityType.Manufacturer).ToString()));

        Assert.Equal("3", json.GetProperty("draw").GetString());
        var names = json.GetProperty("Data").EnumerateArray().Select(template => template.GetProperty("Name").GetString()).ToList();
        Assert.Contains("list manufacturers", names);
        Assert.DoesNotContain("list categories", names);
    }

    [Fact]
    public async Task CreateRefusesEmptyNameAndAddsValidTemplate()
    {
        // The "save" key with an empty name re-renders the page with status 200 and the validation
        // message instead of redirecting.
        var refused = await _fixture.Client.PostAsync(URL + "Create", Form(("Name", ""), ("save", "")));
        Assert.Equal(HttpStatusCode.OK, refused.StatusCode);
        Assert.Contains("Please provide a name.", await refused.Content.ReadAsStringAsync());

        // Entity and file type are posted as enum integers; success is checked through the
        // service, not the page.
        var created = await _fixture.Client.PostAsync(URL + "Create", Form(("Name", "created on the page"),
            ("EntityTypeId", ((int)EntityType.Manufacturer).ToString()), ("ImportFileTypeId", ((int)ImportFileType.CSV).ToString()), ("save", "")));

        AssertRedirect(created, "/Admin/ImportManager/List");
        Assert.Contains(await Service.GetAllImportTemplatesAsync(), template => template.Name == "created on the page" && template.EntityType == EntityType.Manufacturer);
    }

    [Fact]
    public async Task EditSavesFtpAndScheduleSettings()
    {
        var template = await _fixture.CreateTemplateAsync(new ImportTemplate { Name = "edit me", EntityType = EntityType.Manufacturer, ImportFileType = ImportFileType.CSV });

        // Field names follow the model's property paths, so binding fills the nested FTP settings;
        // days 1 and 3 and time 10:30 are chosen, and "save-continue" leads back to the edit page.
        var response = await _fixture.Client.PostAsync($"{URL}Edit/{template.Id}", Form(("Id", template.Id.ToString()), ("Name", "edited"),
            ("EntityTypeId", ((int)EntityType.Manufacturer).ToString()), ("ImportFileTypeId", ((int)ImportFileType.CSV).ToString()),
            ("FTPSettings.Protocol", "SFTP"), ("FTPSettings.HostName", "ftp.example.com"), ("FTPSettings.Port", "2222"),
            ("FTPSettings.UserName", "importer"), ("FTPSettings.Password", "secret"), ("FTPSettings.PassiveMode", "true"),
            ("shedulesettings_dayweek", "1"), ("shedulesettings_dayweek", "3"), ("shedulesettings_time", "10:30"), ("save-continue", "")));

        AssertRedirect(response, $"/Admin/ImportManager/Edit/{template.Id}");
        // The page is fetched again so the checks see what was stored and rendered anew, not the
        // posted form.
        var html = await _fixture.Client.GetStringAsync($"{URL}Edit/{template.Id}");
        Assert.Contains("value=\"edited\"", Input(html, "Name"));
        Assert.Contains("<option selected=\"selected\" value=\"SFTP\">", html);
        Assert.Contains("value=\"ftp.example.com\"", Input(html, "FTPSettings.HostName"));
        Assert.Contains("value=\"2222\"", Input(html, "FTPSettings.Port"));
        Assert.Contains("value=\"importer\"", Input(html, "FTPSettings.UserName"));
        Assert.Contains("value=\"secret\"", Input(html, "FTPSettings.Password"));
        // Input picks the tag with the given value as well as name, so each checkbox or radio is
        // checked on its own: days 1 and 3 and 10:30 are checked, day 2 and 10:00 are not.
        Assert.Contains("checked", Input(html, "FTPSettings.PassiveMode", "true"));
        Assert.Contains("checked", Input(html, "shedulesettings_dayweek", "1"));
        Assert.Contains("checked", Input(html, "shedulesettings_dayweek", "3"));
        Assert.DoesNotContain("checked", Input(html, "shedulesettings_dayweek", "2"));
        Assert.Contains("checked", Input(html, "shedulesettings_time", "10:30"));
        Assert.DoesNotContain("checked", Input(html, "shedulesettings_time", "10:00"));
        // Singleline lets the lazy group span the newlines inside the select; the count must equal
        // the number of DecimalDelimiter values, so each value appears once and no extra option is
        // rendered.
        var decimalDelimiters = Regex.Match(html, "<select[^>]*name=\"DecimalDelimiterId\"[^>]*>(.*?)</select>", RegexOptions.Singleline).Groups[1].Value;
        Assert.Equal(Enum.GetValues<DecimalDelimiter>().Length, Regex.Matches(decimalDelimiters, "<option").Count);
    }

    [Fact]
    public async Task DeleteRemovesTemplate()
    {
        var template = await _fixture.CreateTemplateAsync(new ImportTemplate { Name = "delete me", EntityType = EntityType.Manufacturer });

        // The id comes from the route and the form is empty; afterwards the service returns null
        // for it.
        AssertRedirect(await _fixture.Client.PostAsync($"{URL}Delete/{template.Id}", Form()), "/Admin/ImportManager/List");

        Assert.Null(await Service.GetImportTemplateByIdAsync(template.Id));
    }

    [Fact]
    public async Task CopyFeedCopiesTemplateWithColumnMappings()
    {
        // The pairs are (source, destination) mappings created along with the template.
        var template = await _fixture.CreateTemplateAsync(new ImportTemplate { Name = "original", EntityType = EntityType.Manufacturer, ColumnDelimiter = ";", DateTimeFormat = "dd.MM.yyyy" },
            ("id", "Key"), ("title", "Name"));

        // The source id and the new name are bound from the nested CopyImportTemplate fields.
        var response = await _fixture.Client.PostAsync(URL + "CopyFeed", Form(("CopyImportTemplate.Id", template.Id.ToString()), ("CopyImportTemplate.Name", "the copy")));

        // Single throws unless exactly one template has the new name, which is why the name
        // differs from every other test's.
        var copy = (await Service.GetAllImportTemplatesAsync()).Single(t => t.Name == "the copy");
        AssertRedirect(response, $"/Admin/ImportManager/Edit/{copy.Id}");
        // Entity type, column delimiter and date format must all be carried over to the copy.
        Assert.Equal((EntityType.Manufacturer, ";", "dd.MM.yyyy"), (copy.EntityType, copy.ColumnDelimiter, copy.DateTimeFormat));
        // The mappings must be copied in the same order with the same sources and destinations.
        Assert.Equal(new[] { ("id", "Key"), ("title", "Name") },
            (await Service.GetImportColumnsByImportTemplateIdAsync(copy.Id)).Select(column => (column.ColumnSource, column.ColumnDestinationId)));
    }

    [Fact]
    public async Task ColumnMappingsReadFromUploadedHeaderThenAddedUpdatedAndDeleted()
    {
        var template = await _fixture.CreateTemplateAsync(new ImportTemplate { Name = "columns", EntityType = EntityType.Manufacturer, ColumnDelimiter = ";", FieldEnclosure = "\"" },
            ("old", "Name"));
        // The "readcolumnnames" key chooses the header-reading branch of the same form; the file
        // has a header row and one data row.
        var upload = new MultipartFormDataContent
        {
            { new StringContent(template.Id.ToString()), "Id" },
            { new StringContent(""), "readcolumnnames" },
            { new ByteArrayContent("id;\"title\";note\n1;Acme;x\n"u8.ToArray()) { Headers = { ContentType = new MediaTypeHeaderValue("text/csv") } }, "importfile", "header.csv" }
        };

        //the header row replaces the mapping
        AssertRedirect(await _fixture.Client.PostAsync($"{URL}ReadColumnNames?id={template.Id}", upload), $"/Admin/ImportManager/Edit/{template.Id}");
        var columns = await ColumnsAsync(template.Id);
        // With ";" as delimiter and a double quote as enclosure, the quoted middle header is read
        // as title, and the earlier "old" mapping is gone.
        Assert.Equal(new[] { "id", "title", "note" }, columns.Select(column => column.Source));

        //a column without destination is not added
        var id = template.Id.ToString();
        await PostJsonAsync("ImportColumnAdd", ("ImportTemplateId", id), ("ColumnSource", "skipped"), ("ColumnDestinationId", "None"));
        await PostJsonAsync("ImportColumnAdd", ("ImportTemplateId", id), ("ColumnSource", "picture"), ("ColumnDestinationId", "Picture"));
        // The first column, id, gets the Key destination.
        await PostJsonAsync("ImportColumnUpdate", ("Id", columns[0].Id.ToString()), ("ColumnSource", "id"), ("ColumnDestinationId", "Key"));
        // This action takes a lower-case "id"; the third column, note, is removed.
        await PostJsonAsync("ImportColumnDelete", ("id", columns[2].Id.ToString()));

        // Expected end state: id mapped to Key, title still without destination, picture added;
        // neither the skipped column nor note remains.
        Assert.Equal(new[] { ("id", "Key"), ("title", (string)null), ("picture", "Picture") },
            (await ColumnsAsync(template.Id)).Select(column => (column.Source, column.Destination)));
    }

    [Fact]
    public async Task StartImportOnEditPageRunsUploadedFileThroughRunTask()
    {
        // SkipFirstLine makes the header row "sku;name" be passed over, so only RUN-1 is imported,
        // matched by SKU.
        var template = await _fixture.CreateTemplateAsync(new ImportTemplate
        {
            Name = "started on the page", EntityType = EntityType.Product, ImportFileType = ImportFileType.CSV,
            ProductKey = ProductKey.Sku, SkipFirstLine = true, ColumnDelimiter = ";", FieldEnclosure = "\""
        }, ("sku", "Key"), ("name", "Name"));
        // The "starttasktemplate" key makes the edit post start an import of the attached file.
        var form = new MultipartFormDataContent
        {
            { new StringContent(template.Id.ToString()), "Id" },
            { new StringContent(""), "starttasktemplate" },
            { new ByteArrayContent("sku;name\nRUN-1;Started on the page\n"u8.ToArray()), "importfile", "products.csv" }
        };

        //a post without the thread's key runs nothing
        var anonymous = await _fixture.Client.PostAsync("importmanagertask/runtask", Form(("id", template.Id.ToString()), ("fake", "false")));
        // The task endpoint answers 401 to the test client's post.
        Assert.Equal(HttpStatusCode.Unauthorized, anonymous.StatusCode);

        // Starting the task redirects to the list at once; the import itself finishes later.
        AssertRedirect(await _fixture.Client.PostAsync($"{URL}Edit/{template.Id}", form), "/Admin/ImportManager/List");

        //the site posts importmanagertask/runtask to itself, which imports in the background
        for (var i = 0; i < 100 && !(await _fixture.ReportsAsync(template)).Any(); i++)
            await Task.Delay(100);
        // The loop above polls up to 100 times at 100 ms, about ten seconds; exactly one report
        // must exist and it must be a success.
        Assert.Equal(ReportLevel.Success, Assert.Single(await _fixture.ReportsAsync(template)).ReportLevel);
        // The run switches the template's file source to the uploaded file.
        Assert.Equal(FileSource.UploadFile, (await Service.GetImportTemplateByIdAsync(template.Id)).FileSource);
        // The product row comes from the file's second line.
        Assert.Contains(EngineContext.Current.Resolve<IRepository<Product>>().Table, product => product.Sku == "RUN-1" && product.Name == "Started on the page");

        //the thread's client refuses a server whose certificate is not trusted
        using var certificate = new CertificateRequest("CN=127.0.0.1", RSA.Create(2048), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1)
            .CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(1));
        // A separate minimal host on loopback port 0, so a free port is picked, serving HTTPS with
        // a self-signed certificate valid from yesterday to tomorrow that is added to no store.
        var builder = WebApplication.CreateSlimBuilder();
        builder.WebHost.ConfigureKestrel(kestrel => kestrel.Listen(IPAddress.Loopback, 0, listen => listen.UseHttps(certificate)));
        await using var untrusted = builder.Build();
        untrusted.MapPost("/importmanagertask/runtask", () => "ok");
        await untrusted.StartAsync();
        // The endpoint itself would answer "ok", so the HttpRequestException shows that the
        // request fails at the connection, before any response.
        await Assert.ThrowsAsync<HttpRequestException>(() => EngineContext.Current.Resolve<TaskHttpClient>()
            .PostAsync($"{untrusted.Urls.First()}/importmanagertask/runtask", Form(("id", template.Id.ToString()))));
    }

    [Fact]
    public async Task ReportsAreListedThenDeletedOneSelectedAndAll()
    {
        var template = await _fixture.CreateTemplateAsync(new ImportTemplate { Name = "reports" });
        var reports = new List<ImportReport>();
        // Four reports, two of each level, inserted one by one so each gets its id.
        foreach (var level in new[] { ReportLevel.Success, ReportLevel.Error, ReportLevel.Error, ReportLevel.Success })
        {
            var report = new ImportReport { ImportTemplateId = template.Id, ReportLevel = level, CreatedOnUtc = DateTime.UtcNow, FullMessage = "run" };
            await Service.InsertImportReportAsync(report);
            reports.Add(report);
        }
        // The ids are sorted so comparisons don't depend on the grid's row order.
        async Task<IList<int>> idsAsync() => (await PostJsonAsync("ImportReportList", ("ImportTemplateId", template.Id.ToString()), ("Start", "0"), ("Length", "100")))
            .GetProperty("Data").EnumerateArray().Select(report => report.GetProperty("Id").GetInt32()).OrderBy(id => id).ToList();

        // The order of the inserted reports must match the sorted ids, so this also assumes ids
        // grow with insertion.
        Assert.Equal(reports.Select(report => report.Id), await idsAsync());
        var errors = await PostJsonAsync("LogList", ("ReportLevelId", ((int)ReportLevel.Error).ToString()), ("Start", "0"), ("Length", "100"));
        // The LogList filter takes the level's integer and returns the level as its name; only
        // "Error" may appear.
        Assert.Equal(new[] { "Error" }, errors.GetProperty("Data").EnumerateArray().Select(report => report.GetProperty("ReportLevel").GetString()).Distinct());

        await PostJsonAsync("ImportReportDelete", ("id", reports[0].Id.ToString()));
        Assert.Equal(reports.Skip(1).Select(report => report.Id), await idsAsync());

        // Repeated selectedIds keys bind to a list; reports 1 and 2 go, leaving report 3.
        await PostJsonAsync("DeleteSelectedReports", ("selectedIds", reports[1].Id.ToString()), ("selectedIds", reports[2].Id.ToString()));
        Assert.Equal(new[] { reports[3].Id }, await idsAsync());

        // The "clearallreports" key on a LogList form post deletes every report, not only this
        // template's, then redirects back.
        AssertRedirect(await _fixture.Client.PostAsync(URL + "LogList", Form(("clearallreports", ""))), "/Admin/ImportManager/LogList");
        Assert.Empty(await Service.GetAllImportReportsAsync());
    }

    [Fact]
    public async Task SettingsPageShowsStoreUrlAndSavesSettings()
    {
        var settingService = EngineContext.Current.Resolve<ISettingService>();
        var original = await settingService.LoadSettingAsync<ImportManagerSettings>();
        try
        {
            // The settings page must show the fixture's base URL.
            Assert.Contains(_fixture.BaseUrl, await _fixture.Client.GetStringAsync("Admin/ImportManagerSettings/Configure"));

            var response = await _fixture.Client.PostAsync("Admin/ImportManagerSettings/Configure",
                Form(("SerialNumber", "SN-42"), ("UseLoadBalancer", "true"), ("ShowDebugInfo", "false"), ("UseSQLServer2014", "false")));

            AssertRedirect(response, "/Admin/ImportManagerSettings/Configure");
            var saved = await settingService.LoadSettingAsync<ImportManagerSettings>();
            // Version is not posted, so it must keep its loaded value while the posted fields are
            // saved.
            Assert.Equal(("SN-42", true, original.Version), (saved.SerialNumber, saved.UseLoadBalancer, saved.Version));
            Assert.Contains("value=\"SN-42\"", Input(await _fixture.Client.GetStringAsync("Admin/ImportManagerSettings/Configure"), "SerialNumber"));
        }
        finally
        {
            // Restores the loaded settings whether or not the assertions passed.
            await settingService.SaveSettingAsync(original);
        }
    }

    [Fact]
    public async Task CustomerWithoutPermissionIsDenied()
    {
        var mappings = EngineContext.Current.Resolve<IRepository<PermissionRecordCustomerRoleMapping>>();
        // Single requires the permission record named by PluginLog.SystemName to exist exactly
        // once.
        var permission = EngineContext.Current.Resolve<IRepository<PermissionRecord>>().Table.Single(record => record.SystemName == PluginLog.SystemName);
        var administrators = await EngineContext.Current.Resolve<ICustomerService>().GetCustomerRoleBySystemNameAsync(NopCustomerDefaults.AdministratorsRoleName);
        var mapping = mappings.Table.Single(m => m.PermissionRecordId == permission.Id && m.CustomerRoleId == administrators.Id);
        // With this role mapping gone, the pages below answer 403.
        await mappings.DeleteAsync(mapping);
        try
        {
            Assert.Equal(HttpStatusCode.Forbidden, (await _fixture.Client.GetAsync(URL + "List")).StatusCode);
            Assert.Equal(HttpStatusCode.Forbidden, (await _fixture.Client.GetAsync("Admin/ImportManagerSettings/Configure")).StatusCode);
            // The JSON action still answers 2xx, since PostJsonAsync would throw otherwise, but
            // its body carries an "error" property.
            Assert.True((await PostJsonAsync("List", ("Start", "0"), ("Length", "10"))).TryGetProperty("error", out _));
        }
        finally
        {
            // A new mapping with the same ids is inserted rather than the deleted entity.
            await mappings.InsertAsync(new PermissionRecordCustomerRoleMapping { PermissionRecordId = permission.Id, CustomerRoleId = administrators.Id });
        }
    }
}
