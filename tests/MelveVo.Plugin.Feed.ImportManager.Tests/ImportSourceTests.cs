/*
 * Checks how import files reach the plugin and are read: TXT, XLSX and XML formats, zips and
 * uploads posted to the Edit page, a trial run, folders with a mask and backups, HTTP URLs,
 * product downloads, FTP, FTPS and SFTP, and the schedule. Files are written where the upload
 * source reads them, posted through the Edit form, served by a local HttpListener, or put on the
 * servers of the FtpServers class fixture. Runs started through the site go on in the background,
 * so those tests poll for the newest report. Runs called through Import.RunAsync are checked as
 * soon as they return.
 */
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using ClosedXML.Excel;
using MelveVo.Plugin.Feed.ImportManager.Core;
using MelveVo.Plugin.Feed.ImportManager.Domain;
using MelveVo.Plugin.Feed.ImportManager.Helpers;
using MelveVo.Plugin.Feed.ImportManager.Services;
using Nop.Core.Domain.Catalog;
using Nop.Core.Infrastructure;
using Xunit;

namespace MelveVo.Plugin.Feed.ImportManager.Tests;

/// <summary>
/// File types, file sources (upload, zip, folder, URL, FTP/FTPS/SFTP), the trial run, backups and the schedule
/// </summary>
[Collection(nameof(PluginCollection))]
public class ImportSourceTests : IClassFixture<FtpServers>
{
    /// <summary>
    /// This header is what Csv puts first; its names are the three source columns that CreateAsync
    /// maps.
    /// </summary>
    private const string Columns = "sku;name;price";

    private readonly PluginFixture _fixture;
    private readonly FtpServers _servers;

    public ImportSourceTests(PluginFixture fixture, FtpServers servers) => (_fixture, _servers) = (fixture, servers);

    #region Utilities

    private Task<ImportTemplate> CreateAsync(ImportTemplate template) =>
        _fixture.CreateTemplateAsync(template, ("sku", "Key"), ("name", "Name"), ("price", "Price"));

    /// <summary>
    /// Rows are joined by '\n' after the header; GetBytes writes UTF-8 without a byte order mark.
    /// </summary>
    private static byte[] Csv(params string[] rows) => Encoding.UTF8.GetBytes(string.Join('\n', rows.Prepend(Columns)));

    /// <summary>
    /// Gives null for an unknown SKU, which the tests use to show that nothing was written, and
    /// throws if two products share the SKU.
    /// </summary>
    private static Product Product(string sku) => Import.All<Product>().SingleOrDefault(p => p.Sku == sku);

    private void UploadBytes(ImportTemplate template, byte[] content)
    {
        // Writes raw bytes at the path CreateImportFileName gives for the template, so an
        // UploadFile run reads them. _fixture.Upload takes text, and the Windows-1251, XLSX and
        // ZIP cases need raw bytes instead.
        var folder = Path.Combine(_fixture.WebRoot, "Plugins", "MelveVo.ImportManager", "Import");
        Directory.CreateDirectory(folder);
        File.WriteAllBytes(Path.Combine(folder, UploadZipFileHelper.CreateImportFileName(template)), content);
    }

    private static byte[] Zip(params (string Name, byte[] Content)[] entries)
    {
        // The archive is disposed before ToArray, so its central directory is already in the
        // stream; reading earlier would give an incomplete zip.
        using var stream = new MemoryStream();
        using (var archive = new ZipArchive(stream, ZipArchiveMode.Create))
            foreach (var (name, content) in entries)
                using (var entry = archive.CreateEntry(name).Open())
                    entry.Write(content);

        return stream.ToArray();
    }

    /// <summary>Posts the Edit page's form with a button and fields</summary>
    private async Task<HttpResponseMessage> PostEditAsync(ImportTemplate template, string button, HttpContent file = null, string fileField = null)
    {
        // The button is sent as an empty field named after it, and its name chooses the Edit
        // action's branch; Id carries the template id.
        var form = new MultipartFormDataContent { { new StringContent(template.Id.ToString()), "Id" }, { new StringContent(""), button } };
        if (file != null)
            form.Add(file, fileField, "upload");

        return await _fixture.Client.PostAsync($"Admin/ImportManager/Edit/{template.Id}", form);
    }

    /// <summary>Waits for a run started through the site (it runs in the background)</summary>
    private async Task<ImportReport> WaitForReportAsync(ImportTemplate template)
    {
        // Checks up to 150 times, 200 ms apart (about 30 seconds), and returns the newest report
        // as soon as one exists.
        for (var i = 0; i < 150; i++, await Task.Delay(200))
            if ((await _fixture.ReportsAsync(template)).MaxBy(r => r.Id) is { } report)
                return report;

        throw new TimeoutException($"No report of template {template.Id}.");
    }

    /// <summary>
    /// A missing report fails the assertion with a null message instead of throwing.
    /// </summary>
    private static void Success(ImportReport report) => Assert.True(report?.ReportLevel == ReportLevel.Success, report?.FullMessage);

    #endregion

    [Fact]
    public async Task TxtXlsxAndXmlFilesImport()
    {
        //TXT: tab delimiter, Windows-1251, no header line (the columns are taken by their position in the template)
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        // The template sets the delimiter as the two characters backslash and t, while the file
        // uses a real tab, so a passing run shows the plugin turns the text form into a tab.
        var txt = Import.Template(EntityType.Product, ProductKey.Sku, fileType: ImportFileType.TXT);
        (txt.ColumnDelimiter, txt.Encoding, txt.SkipFirstLine) = ("\\t", EncodingAdjustment.Windows1251, false);
        await CreateAsync(txt);
        // GetEncoding(1251) works only because the code pages provider was registered above. The
        // name holds non-ASCII letters and double quotes, and it comes back unchanged only if the
        // bytes are decoded as Windows-1251 and the quotes are kept as text.
        UploadBytes(txt, Encoding.GetEncoding(1251).GetBytes("FT-TXT\tЧайник \"Утро\"\t7\n"));
        Success(await Import.RunAsync(_fixture, txt));
        Assert.Equal("Чайник \"Утро\"", Product("FT-TXT").Name);

        var xlsx = await CreateAsync(Import.Template(EntityType.Product, ProductKey.Sku, fileType: ImportFileType.XLSX));
        using (var workbook = new XLWorkbook())
        using (var stream = new MemoryStream())
        {
            // The header puts name before sku, so a correct import shows the columns are matched
            // by header name and not by position; the numeric cell 40 becomes the price 40m.
            var sheet = workbook.AddWorksheet("Products");
            sheet.Cell(1, 1).Value = "name";
            sheet.Cell(1, 2).Value = "sku";
            sheet.Cell(1, 3).Value = "price";
            sheet.Cell(2, 1).Value = "Sheet lamp";
            sheet.Cell(2, 2).Value = "FT-XLSX";
            sheet.Cell(2, 3).Value = 40;
            workbook.SaveAs(stream);
            UploadBytes(xlsx, stream.ToArray());
        }
        Success(await Import.RunAsync(_fixture, xlsx));
        Assert.Equal(("Sheet lamp", 40m), (Product("FT-XLSX").Name, Product("FT-XLSX").Price));

        //XML: the Key path selects the elements
        var xml = await _fixture.CreateTemplateAsync(Import.Template(EntityType.Product, ProductKey.Sku, fileType: ImportFileType.XML),
            ("/catalog/items/item/code", "Key"), ("/catalog/items/item/title", "Name"));
        // The two items under /catalog/items become two products, each taking its title from the
        // sibling path.
        _fixture.Upload(xml, "<catalog><items><item><code>FT-XML1</code><title>Bowl</title></item><item><code>FT-XML2</code><title>Jug</title></item></items></catalog>");
        Success(await Import.RunAsync(_fixture, xml));
        Assert.Equal(new[] { "Bowl", "Jug" }, new[] { Product("FT-XML1").Name, Product("FT-XML2").Name });

        //a nested path that one item lacks skips its value only; an item without a key is skipped
        var nested = await _fixture.CreateTemplateAsync(Import.Template(EntityType.Product, ProductKey.Sku, fileType: ImportFileType.XML),
            ("/catalog/item/code", "Key"), ("/catalog/item/title", "Name"), ("/catalog/item/prices/old", "OldPrice"));
        // FT-XML3 has no prices/old, FT-XML4 has 2.5, and the third item's code is empty.
        _fixture.Upload(nested, "<catalog><item><code>FT-XML3</code><title>Tray</title></item><item><code>FT-XML4</code><title>Mug</title><prices><old>2.5</old></prices></item><item><code/><title>Keyless</title></item></catalog>");
        Success(await Import.RunAsync(_fixture, nested));
        // FT-XML3 keeps OldPrice 0 rather than taking FT-XML4's value, so a missing nested element
        // affects only its own item.
        Assert.Equal((0m, 2.5m), (Product("FT-XML3").OldPrice, Product("FT-XML4").OldPrice));
        Assert.DoesNotContain(Import.All<Product>(), p => p.Name == "Keyless");
    }

    [Fact]
    public async Task UploadedZipFromTheEditPageImportsWithItsPictures()
    {
        var template = await _fixture.CreateTemplateAsync(Import.Template(EntityType.Product, ProductKey.Sku),
            ("sku", "Key"), ("name", "Name"), ("pic", "Picture"));
        // The zip holds the CSV, an explicit "img/" folder entry and the PNG, and the CSV's
        // picture cell is the path inside the archive.
        var zip = Zip(("products.csv", Encoding.UTF8.GetBytes("sku;name;pic\nZIP-1;Vase;img/vase.png\n")), ("img/", []), ("img/vase.png", Import.Png));

        // The run starts in the background, so the response is a redirect and the report is
        // awaited by polling.
        var response = await PostEditAsync(template, "starttasktemplate", new ByteArrayContent(zip), "importzipfile");

        Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
        Success(await WaitForReportAsync(template));
        var vase = Product("ZIP-1");
        Assert.Single(Import.All<ProductPicture>(), pp => pp.ProductId == vase.Id);
        // After the run no folder named by the template id may remain under the Import folder.
        Assert.False(Directory.Exists(Path.Combine(_fixture.WebRoot, "Plugins", "MelveVo.ImportManager", "Import", template.Id.ToString())));
    }

    [Fact]
    public async Task TrialRunFromTheEditPageReportsAndWritesNothing()
    {
        var template = await CreateAsync(Import.Template(EntityType.Product, ProductKey.Sku));
        // Of three data rows the middle one has an empty key. The report counts 2 rows read and 1
        // with an empty key, so the keyless row is kept out of the read count.
        var file = new ByteArrayContent(Csv("TR-1;Trial;1", ";no key;2", "TR-2;Trial;2"));

        await PostEditAsync(template, "starttaskfaketemplate", file, "importfile");

        var report = await WaitForReportAsync(template);
        Success(report);
        // The report lists the keys found, yet no product exists afterwards.
        Assert.Contains("Trial run. Files: 1, rows read: 2, rows with empty key: 1", report.FullMessage);
        Assert.Contains("TR-1, TR-2", report.FullMessage);
        Assert.Null(Product("TR-1"));
        // The uploaded file is still in place after the trial run.
        Assert.True(File.Exists(Path.Combine(_fixture.WebRoot, "Plugins", "MelveVo.ImportManager", "Import", UploadZipFileHelper.CreateImportFileName(template))));
    }

    [Fact]
    public async Task FolderWithMaskImportsMatchingFilesAndZipsAndKeepsBackups()
    {
        var folder = Path.GetDirectoryName(Import.File("folder/goods-1.csv", Csv("FD-1;Shelf;5")));
        Import.File("folder/goods-2.zip", Zip(("inner.csv", Csv("FD-2;Rack;6"))));
        Import.File("folder/other.csv", Csv("FD-3;Other;7"));
        // The mask "goods-*.*" takes goods-1.csv and goods-2.zip but not other.csv, and backups go
        // to a subfolder of the scanned folder.
        var template = Import.Template(EntityType.Product, ProductKey.Sku, FileSource.Folder);
        (template.FileFolder, template.EnableBackUp, template.BackupFolder) = (Path.Combine(folder, "goods-*.*"), true, Path.Combine(folder, "backup"));
        await CreateAsync(template);

        Success(await Import.RunAsync(_fixture, template));

        Assert.NotNull(Product("FD-1"));
        Assert.NotNull(Product("FD-2"));
        Assert.Null(Product("FD-3"));
        var backups = Directory.GetFiles(Path.Combine(folder, "backup"));
        // One backup is made for each matched file, so 2.
        Assert.Equal(2, backups.Length);
        var html = await _fixture.Client.GetStringAsync($"Admin/ImportManager/Edit/{template.Id}");
        // Each backup's path starts with backup_{template id}_ in the backup folder and appears on
        // the Edit page.
        Assert.All(backups, file => Assert.Contains(Path.Combine(folder, "backup", $"backup_{template.Id}_"), file));
        Assert.All(backups, file => Assert.Contains(file, html));

        //a folder under the site's root is linked by its URL
        template.BackupFolder = "backup-links/";
        // A relative backup folder is placed under the site root. The page then links each backup
        // through BaseUrl, with the name backup_{id}_{digits}_{original file name}.
        await EngineContext.Current.Resolve<IImportManagerService>().UpdateImportTemplateAsync(template);
        Success(await Import.RunAsync(_fixture, template));
        html = await _fixture.Client.GetStringAsync($"Admin/ImportManager/Edit/{template.Id}");
        Assert.Matches($"href=\"{Regex.Escape(_fixture.BaseUrl)}backup-links/backup_{template.Id}_\\d+_goods-1\\.csv\"", html);
    }

    /// <summary>Serves requests on a loopback port, one at a time, until disposed; returns the server's address</summary>
    private static (HttpListener, string) Serve(Func<HttpListenerContext, Task> respond)
    {
        // Port 0 lets the OS pick a free port; the listener is stopped at once so HttpListener can
        // take that port.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        var server = new HttpListener();
        server.Prefixes.Add($"http://127.0.0.1:{port}/");
        server.Start();
        // Requests are handled one at a time, and each response is closed after respond returns.
        // Disposing the returned listener stops it and ends the loop.
        _ = Task.Run(async () =>
        {
            while (server.IsListening)
            {
                var context = await server.GetContextAsync();
                await respond(context);
                context.Response.Close();
            }
        });

        // The address ends with '/', so callers append paths such as "manual" or "feed.csv"
        // directly.
        return (server, $"http://127.0.0.1:{port}/");
    }

    [Fact]
    public async Task UrlFileImports()
    {
        // The server answers every path and query with the same single CSV row.
        var (server, url) = Serve(async context => await context.Response.OutputStream.WriteAsync(Csv("URL-1;Clock;9")));
        using var _ = server;
        var template = Import.Template(EntityType.Product, ProductKey.Sku, FileSource.URL);
        // The query string stays part of FileUrl; the run has to request this URL and parse the
        // response as CSV.
        template.FileUrl = $"{url}feed.csv?token=1";
        await CreateAsync(template);

        Success(await Import.RunAsync(_fixture, template));

        Assert.Equal(9m, Product("URL-1").Price);
    }

    [Fact]
    public async Task ProductDownloadsComeFromTheirUrls()
    {
        var (server, url) = Serve(async context =>
        {
            // Only /manual returns content, with a Content-Disposition that names manual.pdf; any
            // other path gets 404.
            if (context.Request.Url.AbsolutePath == "/manual")
            {
                context.Response.AddHeader("Content-Disposition", "attachment; filename=\"manual.pdf\"; size=3");
                await context.Response.OutputStream.WriteAsync("pdf"u8.ToArray());
            }
            else
                context.Response.StatusCode = 404;
        });
        using var _ = server;

        var report = await Import.CsvAsync(_fixture, EntityType.Product, ProductKey.Sku, "sku:Key name:Name dl:Download",
            $"DL-1;Manual;{url}manual", $"DL-2;Missing;{url}missing");

        // The download takes its name and extension from the header's file name and the PDF
        // content type from that extension.
        var download = Import.All<Nop.Core.Domain.Media.Download>().Single(d => d.Id == Product("DL-1").DownloadId);
        Assert.Equal(("manual", ".pdf", "application/pdf"), (download.Filename, download.Extension, download.ContentType));
        // DL-2 keeps DownloadId 0. The 404 turns the whole report into Error, while DL-1 is still
        // saved.
        Assert.Equal(0, Product("DL-2").DownloadId);
        Assert.Equal(ReportLevel.Error, report.ReportLevel);
        Assert.Contains("404", report.FullMessage);
    }

    [Fact]
    public async Task FtpFtpsAndSftpFilesImportAndTheEditPageChecksTheConnection()
    {
        var parser = EngineContext.Current.Resolve<IImportManagerAttributeParser>();
        // Each call creates a new FTP template whose settings XML the parser builds from the
        // protocol, host, port and the server's user and password. The host may carry a folder
        // after the address.
        async Task<ImportTemplate> ftpTemplateAsync(string protocol, int port, string mask, string host = "127.0.0.1")
        {
            var template = Import.Template(EntityType.Product, ProductKey.Sku, FileSource.FTP);
            template.FTPSettingsXML = parser.AddFTPSettings(null, protocol, host, port.ToString(), FtpServers.User, FtpServers.Password, true);
            template.FileMaskFTP = mask;
            return await CreateAsync(template);
        }
        // The mask "in/ftp-*.*" takes ftp-1.csv and ftp-2.zip but not skip.csv, which is why FTP-3
        // must stay missing.
        _servers.Put("in/ftp-1.csv", Csv("FTP-1;Plate;1"));
        _servers.Put("in/ftp-2.zip", Zip(("a.csv", Csv("FTP-2;Fork;2"))));
        _servers.Put("in/skip.csv", Csv("FTP-3;Skip;3"));
        _servers.Put("secure.csv", Csv("FTPS-1;Knife;4"));
        _servers.Put("sftp/s-1.csv", Csv("SFTP-1;Spoon;5"));
        _servers.Put("SftpIn/s-2.csv", Csv("SFTP-2;Ladle;6"));

        var ftp = await ftpTemplateAsync("FTP", FtpServers.FtpPort, "in/ftp-*.*");
        Success(await Import.RunAsync(_fixture, ftp));
        Success(await Import.RunAsync(_fixture, await ftpTemplateAsync("FTPS", FtpServers.FtpPort, "secure.csv")));
        // SFTP reaches its files either through an absolute mask under the server's home or
        // through a bare mask with the folder added to the host; both ways are expected to import.
        Success(await Import.RunAsync(_fixture, await ftpTemplateAsync("SFTP", FtpServers.SftpPort, $"{_servers.Home}/sftp/s-*.csv")));
        Success(await Import.RunAsync(_fixture, await ftpTemplateAsync("SFTP", FtpServers.SftpPort, "s-*.csv", $"127.0.0.1{_servers.Home}/SftpIn")));
        Assert.All(new[] { "FTP-1", "FTP-2", "FTPS-1", "SFTP-1", "SFTP-2" }, sku => Assert.NotNull(Product(sku)));
        Assert.Null(Product("FTP-3"));

        //the Edit page's check button, then a host that doesn't answer
        var html = await (await PostEditAsync(ftp, "checkftpconnection")).Content.ReadAsStringAsync();
        Assert.Contains("The connection to the FTP server succeeded.", html);
        // Port 1 gets no answer, so the Edit page reports a failed check and a run ends in an
        // Error report.
        var unreachable = await ftpTemplateAsync("FTP", 1, "*.csv");
        html = await (await PostEditAsync(unreachable, "checkftpconnection")).Content.ReadAsStringAsync();
        Assert.Contains("The connection to the FTP server failed.", html);
        var report = await Import.RunAsync(_fixture, unreachable);
        Assert.Equal(ReportLevel.Error, report.ReportLevel);
        Assert.Contains("Can't read list of the files from the FTP", report.FullMessage);
    }

    [Fact]
    public async Task ScheduleTaskRunsTheTemplatesDueNowOnly()
    {
        var parser = EngineContext.Current.Resolve<IImportManagerAttributeParser>();
        //now and in a minute (a half hour or a day may begin meanwhile)
        var now = new[] { DateTime.UtcNow, DateTime.UtcNow.AddMinutes(1) };
        // Each time is rounded down to its half hour. For example, 14:47 gives "14:30"; at 14:59
        // the minute later gives "15:00", so both slots are listed when a boundary falls between
        // the two times.
        var halfHours = now.Select(t => $"{t.Hour:00}:{(t.Minute < 30 ? "00" : "30")}").Distinct().ToList();
        async Task<ImportTemplate> scheduledAsync(IEnumerable<DayOfWeek> days, string sku)
        {
            var template = Import.Template(EntityType.Product, ProductKey.Sku);
            template.EnableScheduler = true;
            // Days are sent as their DayOfWeek numbers, Sunday being 0, with duplicates removed
            // when both times fall on the same day.
            template.SheduleSettingsXML = parser.AddSheduleSettings(null, days.Select(d => ((int)d).ToString()).Distinct().ToList(), halfHours);
            await CreateAsync(template);
            UploadBytes(template, Csv($"{sku};Scheduled;1"));
            return template;
        }
        var due = await scheduledAsync(now.Select(t => t.DayOfWeek), "SCH-DUE");
        // Three days after today is never today or tomorrow. For example, Friday (5) gives (5 + 3)
        // % 7 = 1, Monday.
        var other = await scheduledAsync(new[] { (DayOfWeek)(((int)now[0].DayOfWeek + 3) % 7) }, "SCH-OTHER");

        // This runs the whole task, which checks every template's schedule; only the due template
        // may get a report.
        var response = await _fixture.Client.PostAsync("scheduletask/runtask",
            new FormUrlEncodedContent(new Dictionary<string, string> { ["taskType"] = typeof(ImportManagerTask).FullName }));

        response.EnsureSuccessStatusCode();
        Success(await WaitForReportAsync(due));
        Assert.NotNull(Product("SCH-DUE"));
        Assert.Empty(await _fixture.ReportsAsync(other));
        Assert.Null(Product("SCH-OTHER"));
        // Scheduling is turned off afterwards so that later task runs on the shared database don't
        // import these templates again.
        foreach (var template in new[] { due, other })
        {
            template.EnableScheduler = false;
            await EngineContext.Current.Resolve<IImportManagerService>().UpdateImportTemplateAsync(template);
        }
    }
}
