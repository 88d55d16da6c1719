/*
 * Runs imports of products and their links, tier prices, tags, manufacturers, attributes,
 * specifications and categories through the plugin's import thread, then checks the rows left in
 * the database. The static Import helpers build a ';'-delimited template with a header line, save
 * its column mappings through the fixture, upload the CSV text, run it and return that template's
 * newest report. Within a test, later runs find entities that earlier runs or direct service
 * inserts created. Assertions read whole tables through the repositories once the runs are done.
 */
using MelveVo.Plugin.Feed.ImportManager.Core;
using MelveVo.Plugin.Feed.ImportManager.Domain;
using Nop.Core;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Discounts;
using Nop.Core.Domain.Localization;
using Nop.Core.Domain.Media;
using Nop.Core.Domain.Security;
using Nop.Core.Domain.Seo;
using Nop.Core.Domain.Stores;
using Nop.Core.Domain.Vendors;
using Nop.Core.Infrastructure;
using Nop.Data;
using Nop.Services.Catalog;
using Nop.Services.Customers;
using Xunit;

namespace MelveVo.Plugin.Feed.ImportManager.Tests;

/// <summary>
/// Helpers: CSV templates (';', header line) run through the thread's dispatch by file type
/// </summary>
internal static class Import
{
    /// <summary>A 1x1 PNG</summary>
    public static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg==");

    /// <summary>
    /// Every template gets a unique name from a GUID, skips the header line and splits on ';' with
    /// '"' as the enclosure, which matches the text CsvAsync uploads. Callers set further fields,
    /// such as RemoveOldValues or RemovePictures, before the template is created.
    /// </summary>
    public static ImportTemplate Template(EntityType type, ProductKey key = ProductKey.Name, FileSource source = FileSource.UploadFile,
        ImportFileType fileType = ImportFileType.CSV) => new()
    {
        Name = $"{type} {Guid.NewGuid():N}", EntityType = type, ProductKey = key, FileSource = source, ImportFileType = fileType,
        SkipFirstLine = true, ColumnDelimiter = ";", FieldEnclosure = "\""
    };

    public static async Task<ImportReport> RunAsync(PluginFixture fixture, ImportTemplate template, bool fake = false)
    {
        // The call is awaited, so the reports are read only after it returns; fake is handed
        // through unchanged.
        await EngineContext.Current.Resolve<IImportManagerThread>().ImportImportTemplateAsync(template, fake);
        // The report with the highest Id is taken as the one this run produced. MaxBy gives null
        // when the template has no report, and the Success helpers then fail on it.
        return (await fixture.ReportsAsync(template)).MaxBy(r => r.Id);
    }

    /// <summary>Creates a CSV template with the columns "source:Destination", uploads the rows (the header is made of the sources) and runs it</summary>
    public static async Task<ImportReport> CsvAsync(PluginFixture fixture, EntityType type, ProductKey key, string columns, params string[] rows)
    {
        // Each space-separated token is split at ':' into a pair of source column and destination
        // field. For example, "sku:Key name:Name" gives ("sku","Key") and ("name","Name"). A token
        // without ':' throws at [1].
        var mappings = columns.Split(' ').Select(c => (c.Split(':')[0], c.Split(':')[1])).ToArray();
        var template = await fixture.CreateTemplateAsync(Template(type, key), mappings);
        // The header is the source names joined by ';' and put before the rows, and all lines are
        // joined by '\n'. For the example above, the uploaded text starts with "sku;name".
        fixture.Upload(template, string.Join('\n', rows.Prepend(string.Join(';', mappings.Select(m => m.Item1)))));
        return await RunAsync(fixture, template);
    }

    /// <summary>
    /// Reads the whole table of T through its repository on each call, so it shows the current
    /// database state, including rows that other tests in the shared collection wrote.
    /// </summary>
    public static IList<T> All<T>() where T : BaseEntity => EngineContext.Current.Resolve<IRepository<T>>().Table.ToList();

    /// <summary>Writes a file under the site's root (removed with it) and returns its path</summary>
    public static string File(string name, byte[] content = null)
    {
        // MapPath turns "~/name" into an absolute path under the site's root. A name with folders,
        // such as "folder/goods-1.csv", gets its directory created first.
        var path = EngineContext.Current.Resolve<INopFileProvider>().MapPath($"~/{name}");
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        // Without content the PNG bytes are written, so picture assertions can compare the stored
        // binary with Import.Png.
        System.IO.File.WriteAllBytes(path, content ?? Png);
        return path;
    }
}

/// <summary>
/// All tests share one fixture and database, so every test uses its own SKU and name prefixes (PG-,
/// TW-, MF, PA, SA, PS-, CT, ER-) to find its rows among the others.
/// </summary>
[Collection(nameof(PluginCollection))]
public class ImportEntityTests
{
    private readonly PluginFixture _fixture;

    public ImportEntityTests(PluginFixture fixture) => _fixture = fixture;

    /// <summary>
    /// Passes only on ReportLevel.Success and otherwise shows the report's FullMessage as the
    /// failure text.
    /// </summary>
    private static void Success(ImportReport report) => Assert.True(report.ReportLevel == ReportLevel.Success, report.FullMessage);

    [Fact]
    public async Task ProductGroupImportsProductWithLinksTierPriceTagAndRelatedProduct()
    {
        var categoryService = EngineContext.Current.Resolve<ICategoryService>();
        var home = new Category { Name = "PG Home", Published = true };
        await categoryService.InsertCategoryAsync(home);
        var kitchen = new Category { Name = "Kitchen", ParentCategoryId = home.Id, Published = true };
        await categoryService.InsertCategoryAsync(kitchen);
        var acme = new Manufacturer { Name = "PG Acme", Published = true };
        await EngineContext.Current.Resolve<IManufacturerService>().InsertManufacturerAsync(acme);
        var png = Import.File("pg-kettle.png");

        // The category cell is a '>>' path, so Kitchen is found under PG Home. The picture cell is
        // the absolute path written above. PG-2 leaves category, maker and picture empty and must
        // still succeed.
        Success(await Import.CsvAsync(_fixture, EntityType.Product, ProductKey.Sku, "sku:Key name:Name price:Price category:Category maker:Manufacturer pic:Picture",
            $"PG-1;Kettle;20;PG Home >> Kitchen;PG Acme;{png}", "PG-2;Cup;3;;;"));
        Success(await Import.CsvAsync(_fixture, EntityType.TierPrice, ProductKey.Sku, "sku:Key qty:Quantity price:Price", "PG-1;5;18"));
        // This run's level isn't asserted; only the message naming the unknown role is checked.
        var unknownRole = await Import.CsvAsync(_fixture, EntityType.TierPrice, ProductKey.Sku, "sku:Key qty:Quantity price:Price role:CustomerRole", "PG-1;10;15;No such role");
        Assert.Contains("Can't find the customer role 'No such role'", unknownRole.FullMessage);
        Success(await Import.CsvAsync(_fixture, EntityType.ProductTag, ProductKey.Sku, "sku:Key tag:Name", "PG-2;steel wool"));
        // After this run PG-2 has both 'steel wool' and 'steel'. The retag run below uses
        // RemoveOldValues with only 'oak', and the final assertion expects 'oak' as the cup's
        // single tag.
        Success(await Import.CsvAsync(_fixture, EntityType.ProductTag, ProductKey.Sku, "sku:Key tag:Name", "PG-1;steel", "PG-2;steel"));
        var retag = Import.Template(EntityType.ProductTag, ProductKey.Sku);
        retag.RemoveOldValues = true;
        await _fixture.CreateTemplateAsync(retag, ("sku", "Key"), ("tag", "Name"));
        _fixture.Upload(retag, "sku;tag\nPG-2;oak");
        Success(await Import.RunAsync(_fixture, retag));
        await EngineContext.Current.Resolve<IRepository<Vendor>>().InsertAsync(new Vendor { Name = "PG Ltd Europe", Active = true });
        // 'PG Ltd' is only the start of the inserted vendor's name. The run still counts as
        // Success, and the cup keeps VendorId 0, as asserted below.
        Success(await Import.CsvAsync(_fixture, EntityType.Product, ProductKey.Sku, "sku:Key vendor:Vendor", "PG-2;PG Ltd"));
        // The related product is given by its SKU, like the row's key. The assertion expects the
        // row's product as ProductId1 and the related one as ProductId2.
        Success(await Import.CsvAsync(_fixture, EntityType.RelatedProduct, ProductKey.Sku, "sku:Key rel:RelatedProductKey", "PG-1;PG-2"));

        var kettle = Import.All<Product>().Single(p => p.Sku == "PG-1");
        var cup = Import.All<Product>().Single(p => p.Sku == "PG-2");
        Assert.Equal(20m, kettle.Price);
        Assert.Contains(Import.All<ProductCategory>(), pc => pc.ProductId == kettle.Id && pc.CategoryId == kitchen.Id);
        Assert.Contains(Import.All<ProductManufacturer>(), pm => pm.ProductId == kettle.Id && pm.ManufacturerId == acme.Id);
        var picture = Assert.Single(Import.All<ProductPicture>(), pp => pp.ProductId == kettle.Id);
        // The stored binary must equal the bytes of the file written above, byte for byte.
        Assert.Equal(Import.Png, Import.All<PictureBinary>().Single(pb => pb.PictureId == picture.PictureId).BinaryData);
        var tierPrice = Assert.Single(Import.All<TierPrice>(), tp => tp.ProductId == kettle.Id);
        Assert.Equal((5, 18m), (tierPrice.Quantity, tierPrice.Price));
        var tag = Assert.Single(Import.All<ProductProductTagMapping>(), m => m.ProductId == kettle.Id);
        Assert.Equal("steel", Import.All<ProductTag>().Single(t => t.Id == tag.ProductTagId).Name);
        tag = Assert.Single(Import.All<ProductProductTagMapping>(), m => m.ProductId == cup.Id);
        Assert.Equal("oak", Import.All<ProductTag>().Single(t => t.Id == tag.ProductTagId).Name);
        Assert.Equal(0, cup.VendorId);
        Assert.Contains(Import.All<RelatedProduct>(), r => r.ProductId1 == kettle.Id && r.ProductId2 == cup.Id);
    }

    [Fact]
    public async Task ImportingTheSameRowsAgainUpdatesAndDoesNotAddThePictureAgain()
    {
        var png = Import.File("twice.png");
        const string columns = "sku:Key name:Name price:Price pic:Picture";
        Success(await Import.CsvAsync(_fixture, EntityType.Product, ProductKey.Sku, columns, $"TW-1;Pan;10;{png}"));

        //a new row with a new picture first: the picture cache then holds a picture the next row's lookup loads again
        Success(await Import.CsvAsync(_fixture, EntityType.Product, ProductKey.Sku, columns, $"TW-0;Pot;5;{png}", $"TW-1;Pan;12;{png}"));

        // The second run changed TW-1's price from 10 to 12 but left one picture mapping, so the
        // same file was recognised and not added again.
        var pan = Assert.Single(Import.All<Product>(), p => p.Sku == "TW-1");
        Assert.Equal(12m, pan.Price);
        Assert.Single(Import.All<ProductPicture>(), pp => pp.ProductId == pan.Id);

        //a new product whose rows repeat one picture in the same run
        Success(await Import.CsvAsync(_fixture, EntityType.Product, ProductKey.Sku, columns, $"TW-2;Lid;3;{png}", $"TW-2;Lid;3;{png}"));
        Assert.Single(Import.All<ProductPicture>(), pp => pp.ProductId == Import.All<Product>().Single(p => p.Sku == "TW-2").Id);

        //removing the old pictures keeps the ones the row lists again
        var replace = Import.Template(EntityType.Product, ProductKey.Sku);
        replace.RemovePictures = true;
        // Both pic and pic2 map to Picture. The second file is the PNG with one extra zero byte,
        // so its content differs. The pan goes from 1 picture to 2: the kept one that the row
        // lists again, plus the new one.
        await _fixture.CreateTemplateAsync(replace, ("sku", "Key"), ("pic", "Picture"), ("pic2", "Picture"));
        _fixture.Upload(replace, $"sku;pic;pic2\nTW-1;{png};{Import.File("twice-2.png", [.. Import.Png, 0])}");
        Success(await Import.RunAsync(_fixture, replace));
        Assert.Equal(2, Import.All<ProductPicture>().Count(pp => pp.ProductId == pan.Id));
    }

    [Fact]
    public async Task ManufacturersImportWithSeNameAndLocalizedName()
    {
        // name2 also writes Name, so the key and the stored name are both "MF Bosch".
        Success(await Import.CsvAsync(_fixture, EntityType.Manufacturer, ProductKey.Name, "name:Key name2:Name desc:Description", "MF Bosch;MF Bosch;Tools"));
        // LanguageId takes the culture "en-US" here, while the category test below passes the
        // language name "English"; both runs are expected to succeed.
        Success(await Import.CsvAsync(_fixture, EntityType.LocalizedManufacturer, ProductKey.Name, "name:Key lang:LanguageId name2:Name", "MF Bosch;en-US;Bosch EN"));

        var manufacturer = Assert.Single(Import.All<Manufacturer>(), m => m.Name == "MF Bosch");
        Assert.Equal("Tools", manufacturer.Description);
        // No SeName column is mapped, yet a slug "mf-bosch" is expected, which is the name
        // lower-cased with its space turned into a hyphen.
        Assert.Contains(Import.All<UrlRecord>(), u => u.EntityName == nameof(Manufacturer) && u.EntityId == manufacturer.Id && u.Slug == "mf-bosch");
        Assert.Contains(Import.All<LocalizedProperty>(), l => l.LocaleKeyGroup == nameof(Manufacturer) && l.EntityId == manufacturer.Id && l.LocaleValue == "Bosch EN");
    }

    [Fact]
    public async Task ProductAttributesAndSpecificationsImport()
    {
        Success(await Import.CsvAsync(_fixture, EntityType.ProductAttribute, ProductKey.Name, "name:Key name2:Name desc:Description", "PA Color;PA Color;Paint"));
        Success(await Import.CsvAsync(_fixture, EntityType.SpecificationAttribute, ProductKey.Name, "name:Key name2:Name", "SA Material;SA Material"));
        // Each option finds its specification attribute by the name in its key column.
        // DisplayOrder 1 and 2 give the order Steel, Wood that is asserted below.
        Success(await Import.CsvAsync(_fixture, EntityType.SpecificationAttributeOption, ProductKey.Name, "sa:Key option:Name order:DisplayOrder",
            "SA Material;Steel;1", "SA Material;Wood;2"));

        Assert.Equal("Paint", Assert.Single(Import.All<ProductAttribute>(), a => a.Name == "PA Color").Description);
        var attribute = Assert.Single(Import.All<SpecificationAttribute>(), a => a.Name == "SA Material");
        Assert.Equal(new[] { "Steel", "Wood" }, Import.All<SpecificationAttributeOption>()
            .Where(o => o.SpecificationAttributeId == attribute.Id).OrderBy(o => o.DisplayOrder).Select(o => o.Name));

        //a combination row with an unknown attribute saves no combination; a text specification of an attribute without options is skipped
        var color = Import.All<ProductAttribute>().Single(a => a.Name == "PA Color");
        Success(await Import.CsvAsync(_fixture, EntityType.Product, ProductKey.Sku, "sku:Key name:Name", "PS-1;Easel"));
        // The attribute id follows "ProductAttribute" in the destination name. int.MaxValue names
        // no attribute. The first row leaves that cell empty and saves one combination; the second
        // fills it with "Large" and adds none, so exactly one combination is expected.
        Success(await Import.CsvAsync(_fixture, EntityType.ProductAttributeCombination, ProductKey.Sku,
            $"sku:Key color:ProductAttribute{color.Id} size:ProductAttribute{int.MaxValue}", "PS-1;Red;", "PS-1;Blue;Large"));
        var note = new SpecificationAttribute { Name = "PS Note" };
        await EngineContext.Current.Resolve<ISpecificationAttributeService>().InsertSpecificationAttributeAsync(note);
        // The run must still report Success although PS Note has no options and the row writes
        // nothing.
        Success(await Import.CsvAsync(_fixture, EntityType.ProductSpecification, ProductKey.Sku, "sku:Key sa:SpecificationAttribute type:AttributeTypeId", "PS-1;PS Note;CustomText"));
        var easel = Import.All<Product>().Single(p => p.Sku == "PS-1");
        Assert.Single(Import.All<ProductAttributeCombination>(), c => c.ProductId == easel.Id);
        Assert.DoesNotContain(Import.All<ProductSpecificationAttribute>(), psa => psa.ProductId == easel.Id);
    }

    [Fact]
    public async Task CategoriesImportWithPathParentPictureDiscountAndVariants()
    {
        var discount = new Discount { Name = "CT Sale", DiscountType = DiscountType.AssignedToCategories, IsActive = true };
        await EngineContext.Current.Resolve<IRepository<Discount>>().InsertAsync(discount);
        var png = Import.File("ct-garden.png");

        // The first row is a root with a picture. "CT Garden >> Tools" creates Tools under CT
        // Garden and links the discount. CT Seeds takes its parent from the ParentCategory column
        // instead of from a path.
        Success(await Import.CsvAsync(_fixture, EntityType.Category, ProductKey.Name, "name:Key desc:Description parent:ParentCategory pic:Picture disc:Discount",
            $"CT Garden;Outdoor;;{png};", "CT Garden >> Tools;Spades;;;CT Sale", "CT Seeds;Grow;CT Garden;;"));
        var garden = Import.All<Category>().Single(c => c.Name == "CT Garden");
        var tools = Import.All<Category>().Single(c => c.Name == "Tools" && c.ParentCategoryId == garden.Id);
        Assert.Equal(garden.Id, Import.All<Category>().Single(c => c.Name == "CT Seeds").ParentCategoryId);
        Assert.Equal(Import.Png, Import.All<PictureBinary>().Single(pb => pb.PictureId == garden.PictureId).BinaryData);
        Assert.Contains(Import.All<DiscountCategoryMapping>(), m => m.EntityId == tools.Id && m.DiscountId == discount.Id);
        // The slug comes from the last path segment, so "Tools" gives "tools".
        Assert.Contains(Import.All<UrlRecord>(), u => u.EntityName == nameof(Category) && u.EntityId == tools.Id && u.Slug == "tools");

        //the variants find the category by its path
        var admins = await EngineContext.Current.Resolve<ICustomerService>().GetCustomerRoleBySystemNameAsync(NopCustomerDefaults.AdministratorsRoleName);
        Success(await Import.CsvAsync(_fixture, EntityType.LocalizedCategory, ProductKey.Name, "name:Key lang:LanguageId title:Name slug:SeName",
            "CT Garden >> Tools;English;Garden tools;garden-tools-en"));
        // The number after "Store" in the destination is the store id; the cell value 1 makes the
        // mapping and sets LimitedToStores.
        Success(await Import.CsvAsync(_fixture, EntityType.StoreMappingCategory, ProductKey.Name, "name:Key s:Store1", "CT Garden >> Tools;1"));
        // The Administrators role id follows "Acl" in the destination, so the cell 1 creates an
        // ACL record for that role and sets SubjectToAcl.
        Success(await Import.CsvAsync(_fixture, EntityType.AclMappingCategory, ProductKey.Name, $"name:Key a:Acl{admins.Id}", "CT Garden >> Tools;1"));

        // Tools is read again because the store and ACL imports changed its flags after the
        // earlier read.
        tools = Import.All<Category>().Single(c => c.Id == tools.Id);
        Assert.True(tools.LimitedToStores && tools.SubjectToAcl);
        Assert.Contains(Import.All<LocalizedProperty>(), l => l.LocaleKeyGroup == nameof(Category) && l.EntityId == tools.Id && l.LocaleValue == "Garden tools");
        Assert.Contains(Import.All<UrlRecord>(), u => u.EntityId == tools.Id && u.LanguageId != 0 && u.Slug == "garden-tools-en");
        Assert.Contains(Import.All<StoreMapping>(), m => m.EntityName == nameof(Category) && m.EntityId == tools.Id && m.StoreId == 1);
        Assert.Contains(Import.All<AclRecord>(), a => a.EntityName == nameof(Category) && a.EntityId == tools.Id && a.CustomerRoleId == admins.Id);
    }

    [Fact]
    public async Task RowErrorsAreReported()
    {
        //the file lacks the template's key column
        Success(await Import.CsvAsync(_fixture, EntityType.Product, ProductKey.Sku, "sku:Key name:Name", "ER-1;Lamp"));
        // The first run created ER-1, which the later rows use. Here the mapping expects a column
        // named 'code', the header has 'sku', and the message quotes the missing name.
        var template = await _fixture.CreateTemplateAsync(Import.Template(EntityType.Product, ProductKey.Sku), ("code", "Key"), ("name", "Name"));
        _fixture.Upload(template, "sku;name\nER-1;Lamp\n");
        var report = await Import.RunAsync(_fixture, template);
        Assert.Equal(ReportLevel.Error, report.ReportLevel);
        Assert.Contains("key column 'code' not found", report.FullMessage);

        //an unknown language
        report = await Import.CsvAsync(_fixture, EntityType.LocalizedProduct, ProductKey.Sku, "sku:Key lang:LanguageId name:Name", "ER-1;xx-XX;Lampe");
        Assert.Equal(ReportLevel.Error, report.ReportLevel);
        Assert.Contains("Row key=ER-1Wrong Language Value = xx-XX", report.FullMessage);

        //a picture that is not an image
        var notImage = Import.File("er-notes.txt", "not an image"u8.ToArray());
        // The file exists and is readable but holds text, so the picture check fails, the report
        // turns to Error, and ER-1 gets no picture mapping.
        report = await Import.CsvAsync(_fixture, EntityType.Product, ProductKey.Sku, "sku:Key pic:Picture", $"ER-1;{notImage}");
        Assert.Equal(ReportLevel.Error, report.ReportLevel);
        Assert.Contains($"Wrong picture format '{notImage}'", report.FullMessage);
        Assert.DoesNotContain(Import.All<ProductPicture>(), pp => pp.ProductId == Import.All<Product>().Single(p => p.Sku == "ER-1").Id);
    }
}
