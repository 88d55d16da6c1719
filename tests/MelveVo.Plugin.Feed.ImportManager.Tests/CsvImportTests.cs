using MelveVo.Plugin.Feed.ImportManager.Core;
using MelveVo.Plugin.Feed.ImportManager.Domain;
using Nop.Core.Domain.Catalog;
using Nop.Core.Infrastructure;
using Nop.Data;
using Xunit;

namespace MelveVo.Plugin.Feed.ImportManager.Tests;

[Collection(nameof(PluginCollection))]
public class CsvImportTests
{
    private readonly PluginFixture _fixture;

    public CsvImportTests(PluginFixture fixture) => _fixture = fixture;

    private static ImportTemplate ProductCsvTemplate(string name) => new()
    {
        Name = name,
        EntityType = EntityType.Product,
        ImportFileType = ImportFileType.CSV,
        FileSource = FileSource.UploadFile,
        ProductKey = ProductKey.Sku,
        SkipFirstLine = true,
        ColumnDelimiter = ";",
        FieldEnclosure = "\""
    };

    [Fact]
    public async Task CsvProductImportLandsProductsAndWritesSuccessReport()
    {
        // The "Key" destination marks the column holding the product key, which is the SKU here
        // because of ProductKey.Sku.
        var template = await _fixture.CreateTemplateAsync(ProductCsvTemplate("csv products"),
            ("sku", "Key"), ("name", "Name"), ("price", "Price"), ("qty", "StockQuantity"));
        // The first data row's name is enclosed because it contains the ';' delimiter. It only
        // stays one field if FieldEnclosure is honoured. SkipFirstLine drops the header line.
        _fixture.Upload(template, "sku;name;price;qty\nCSV-1;\"Blue; chair\";12.50;7\nCSV-2;Table;99;0\n");

        await EngineContext.Current.Resolve<IImportManagerProcessingCSV>().ExecuteImportAsync(template);

        var products = EngineContext.Current.Resolve<IRepository<Product>>().Table
            .Where(p => p.Sku.StartsWith("CSV-")).OrderBy(p => p.Sku).ToList();
        Assert.Equal(new[] { "Blue; chair", "Table" }, products.Select(p => p.Name));
        Assert.Equal(12.50m, products[0].Price);
        Assert.Equal(7, products[0].StockQuantity);
        var report = Assert.Single(await _fixture.ReportsAsync(template));
        Assert.Equal(ReportLevel.Success, report.ReportLevel);
    }

    [Fact]
    public async Task CsvWriterEnclosesLineBreaksSoTheRowReadsBack()
    {
        var stream = new MemoryStream();
        // The writer is disposed before stream.ToArray so everything it buffered is in the stream
        // when it is read back.
        await using (var writer = new CsvFileWriter(stream))
            await writer.WriteRowAsync(new CsvRow { "CSV-W", "two\nlines", "end" });

        var row = new CsvRow();
        // The reader is given ',' and '"', so those have to match what CsvFileWriter writes by
        // default.
        using var reader = new CsvFileReader(new MemoryStream(stream.ToArray()), ",", "\"");
        Assert.True(await reader.ReadRowAsync(row));
        Assert.Equal(new[] { "CSV-W", "two\nlines", "end" }, row);
        // Exactly one row: the enclosed line break must not start a second row.
        Assert.False(await reader.ReadRowAsync(row));
    }

    [Fact]
    public async Task TemplateWithoutKeyMappingReportsErrorAndImportsNothing()
    {
        // Only "Sku" is mapped and there is no "Key" destination, so the import has no key to
        // match products on and must refuse the whole file.
        var template = await _fixture.CreateTemplateAsync(ProductCsvTemplate("no key"), ("sku", "Sku"), ("name", "Name"));
        _fixture.Upload(template, "sku;name\nNOKEY-1;Lamp\n");

        await EngineContext.Current.Resolve<IImportManagerProcessingCSV>().ExecuteImportAsync(template);

        Assert.DoesNotContain(EngineContext.Current.Resolve<IRepository<Product>>().Table, p => p.Sku == "NOKEY-1");
        var report = Assert.Single(await _fixture.ReportsAsync(template));
        Assert.Equal(ReportLevel.Error, report.ReportLevel);
        Assert.Contains("Key", report.FullMessage);
    }
}
