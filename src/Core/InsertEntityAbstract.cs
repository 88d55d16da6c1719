/*
 * Turns the column values of one imported feed row into changes on nopCommerce entities, as a
 * shared base for concrete importers. Each row carries NewValues keyed by DestinationId. The
 * protected methods pick out the columns they need and resolve references such as categories,
 * manufacturers, discounts, products and languages by numeric id or by name, with '|' separating
 * several keys. They also set plain properties by reflection and write localized values, slugs,
 * store mappings, ACL records, pictures and downloads. Lookups of specification attributes, their
 * options, product attributes, discounts and existing picture hashes are cached on the instance
 * until ClearVariables resets them. Property, store-mapping and ACL changes to the entity object
 * stay in memory, so the caller must save the entity afterwards.
 */
using MelveVo.Plugin.Feed.ImportManager.Domain;
using MelveVo.Plugin.Feed.ImportManager.Extentions;
using MelveVo.Plugin.Feed.ImportManager.Helpers;
using MelveVo.Plugin.Feed.ImportManager.Logger;
using MelveVo.Plugin.Feed.ImportManager.Services;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Http;
using Nop.Core;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Directory;
using Nop.Core.Domain.Discounts;
using Nop.Core.Domain.Localization;
using Nop.Core.Domain.Media;
using Nop.Core.Domain.Security;
using Nop.Core.Domain.Seo;
using Nop.Core.Domain.Stores;
using Nop.Core.Http;
using Nop.Core.Infrastructure;
using Nop.Data;
using Nop.Data.DataProviders;
using Nop.Services.Catalog;
using Nop.Services.Common;
using Nop.Services.Customers;
using Nop.Services.Directory;
using Nop.Services.Discounts;
using Nop.Services.Localization;
using Nop.Services.Logging;
using Nop.Services.Media;
using Nop.Services.Security;
using Nop.Services.Seo;
using Nop.Services.Stores;
using Nop.Web.Areas.Admin.Factories;
using Nop.Web.Areas.Admin.Models.Catalog;
using Nop.Web.Areas.Admin.Models.Common;
using Nop.Web.Areas.Admin.Models.Discounts;
using Nop.Web.Areas.Admin.Services;
using Nop.Web.Framework.Validators;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace MelveVo.Plugin.Feed.ImportManager.Core
{
    /// <summary>
    /// Has only a parameterless constructor that pulls its services from the engine container, so a
    /// derived importer can be created with new once the nopCommerce engine is running. The caches
    /// below persist across every row handled by one instance, which is why ClearVariables exists
    /// for starting over.
    /// </summary>
    public abstract class InsertEntityAbstract
    {
        #region Utilities

        /// <summary>
        /// Name handed to CryptoConfig by CreateHash. It agrees with the SHA1 in
        /// GetFileChecksumAsync and with HASHBYTES('sha1') in GetPictureHashAsync, so hashes from
        /// memory, disk and SQL can be compared as plain strings.
        /// </summary>
        private const string DefaultHashAlgorithm = "SHA1";
        /// <summary>
        /// Services resolved once in the constructor and shared with derived importers; none of
        /// them is resolved again per row.
        /// </summary>
        protected readonly IRepository<PictureBinary> _pictureBinaryRepository;
        protected readonly IProductService _productService;
        protected readonly IProductTagService _productTagService;
        protected readonly ICategoryService _categoryService;
        protected readonly IManufacturerService _manufacturerService;
        protected readonly ISpecificationAttributeService _specificationAttributeService;
        protected readonly IProductAttributeService _productAttributeService;
        protected readonly IPictureService _pictureService;
        protected readonly IDownloadService _downloadService;
        protected readonly ILanguageService _languageService;
        protected readonly IDiscountService _discountService;
        protected readonly IUrlRecordService _urlRecordService;
        protected readonly IEncryptionService _encryptionService;
        protected readonly IStoreMappingService _storeMappingService;
        protected readonly IStoreService _storeService;
        protected readonly IAclService _aclService;
        protected readonly ICustomerService _customerService;
        protected readonly INopFileProvider _fileProvider;
        protected readonly IHttpClientFactory _httpClientFactory;
        /// <summary>
        /// Reads and writes localized properties by entity type name and property key for
        /// SaveLocalizedValueAsync.
        /// </summary>
        protected readonly ImportLocalizedEntityService _importLocalizedEntityService;
        protected readonly INopDataProvider _nopDataProvider;

        /// <summary>
        /// Pairs a picture id with its raw binary bytes.
        /// </summary>
        protected class PictureBinaryData
        {
            public int PictureId { get; set; }
            public byte[] BinaryData { get; set; }
        }

        /// <summary>
        /// Row shape for the HASHBYTES query in GetPictureHashAsync. Its property names match the
        /// query's column aliases PictureId and Hash, which the data provider uses to fill it.
        /// </summary>
        protected class PictureHash
        {
            public int PictureId { get; set; }
            public byte[] Hash { get; set; }
        }

        /// <summary>
        /// All specification attributes, loaded on first use by GetSpecificationAttributesAsync;
        /// null means not loaded yet, not an empty store.
        /// </summary>
        protected IList<SpecificationAttribute> specificationAttributes;
        /// <summary>
        /// Options per specification attribute id, filled one attribute at a time by
        /// GetSpecificationAttributeOptionsAsync.
        /// </summary>
        protected IDictionary<int, IList<SpecificationAttributeOption>> specificationAttributeOptions;
        protected IList<ProductAttribute> productAttributes;
        /// <summary>
        /// Maps a picture id to the uppercase hexadecimal SHA1 of its stored binary. It is filled
        /// by GetPictureHashAsync and by ImportPictureAsync after an insert, so later rows skip
        /// re-reading those binaries. Folder-stored pictures are hashed afresh on each check and
        /// are not kept here.
        /// </summary>
        protected IDictionary<int, string> allPictureHashs;
        /// <summary>
        /// Discount list from the first GetDiscountsAsync call; null until then and again after
        /// ClearVariables.
        /// </summary>
        protected IList<Discount> allDiscounts;
        /// <summary>
        /// Starts empty and is replaced with a new empty list by ClearVariables.
        /// </summary>
        protected IList<int> deletedDiscounts = new List<int>();
        /// <summary>
        /// Copied from ImportManagerSettings at construction; it gates LogMessageAsync and the
        /// building of debug text throughout.
        /// </summary>
        protected bool showDebugInfo;
        protected readonly ZENDATRALogger _zendatraLogger;
        /// <summary>
        /// From settings. On an MS SQL data provider, true makes GetPictureHashAsync hash picture
        /// binaries in memory, and false lets SQL Server compute the hashes.
        /// </summary>
        protected bool useSQLServer2014;

        /// <summary>
        /// Every service comes from EngineContext, so this must run after the engine container is
        /// built; a missing registration fails here rather than partway through an import.
        /// </summary>
        public InsertEntityAbstract()
        {
            _pictureBinaryRepository = EngineContext.Current.Resolve<IRepository<PictureBinary>>();
            _productService = EngineContext.Current.Resolve<IProductService>();
            _productTagService = EngineContext.Current.Resolve<IProductTagService>();
            _categoryService = EngineContext.Current.Resolve<ICategoryService>();
            _manufacturerService = EngineContext.Current.Resolve<IManufacturerService>();
            _specificationAttributeService = EngineContext.Current.Resolve<ISpecificationAttributeService>();
            _productAttributeService = EngineContext.Current.Resolve<IProductAttributeService>();
            _pictureService = EngineContext.Current.Resolve<IPictureService>();
            _downloadService = EngineContext.Current.Resolve<IDownloadService>();
            _languageService = EngineContext.Current.Resolve<ILanguageService>();
            _discountService = EngineContext.Current.Resolve<IDiscountService>();
            _urlRecordService = EngineContext.Current.Resolve<IUrlRecordService>();
            _encryptionService = EngineContext.Current.Resolve<IEncryptionService>();
            _storeMappingService = EngineContext.Current.Resolve<IStoreMappingService>();
            _storeService = EngineContext.Current.Resolve<IStoreService>();
            _aclService = EngineContext.Current.Resolve<IAclService>();
            _customerService = EngineContext.Current.Resolve<ICustomerService>();
            _fileProvider = EngineContext.Current.Resolve<INopFileProvider>();
            _importLocalizedEntityService = EngineContext.Current.Resolve<ImportLocalizedEntityService>();
            _nopDataProvider = EngineContext.Current.Resolve<INopDataProvider>();
            _httpClientFactory = EngineContext.Current.Resolve<IHttpClientFactory>();
            // Puts the caches in their not-loaded state, the same state ClearVariables restores
            // later.
            specificationAttributes = null;
            specificationAttributeOptions = new Dictionary<int, IList<SpecificationAttributeOption>>();
            productAttributes = null;
            allPictureHashs = new Dictionary<int, string>();
            // Settings are read only here, so a change to showDebugInfo or UseSQLServer2014
            // affects only instances created afterwards.
            var settings = EngineContext.Current.Resolve<ImportManagerSettings>();
            showDebugInfo = settings.showDebugInfo;
            // The logger receives the same flag, and LogMessageAsync checks it again before
            // calling the logger.
            _zendatraLogger = new ZENDATRALogger(showDebugInfo);
            useSQLServer2014 = settings.UseSQLServer2014;
        }

        /// <summary>
        /// Create a hash of the supplied data array. Uses the specified hashing algorithm.
        /// </summary>
        /// <param name="data"> Data which need to be encrypted using the specified hashing algorithm. </param>
        /// <param name="hashAlgorithm"> Name of the hash algorithm to user. </param>
        /// <returns> A string containing the hash value in hexadecimal format. </returns>
        protected string CreateHash(byte[] data, string hashAlgorithm)
        {
            // An empty name is treated like null and throws ArgumentNullException before
            // CryptoConfig is asked.
            if (string.IsNullOrEmpty(hashAlgorithm))
            {
                throw new ArgumentNullException(nameof(hashAlgorithm));
            }

            //create algorithm
            var hashAlg = (HashAlgorithm)CryptoConfig.CreateFromName(hashAlgorithm)
                ?? throw new ArgumentException("Unrecognized hash name");
            // Hashes the whole array in one call, so the complete picture has to be in memory
            // already.
            var hashBytes = hashAlg.ComputeHash(data);
            // BitConverter writes dash-separated uppercase pairs. For example, bytes 0x0A and 0xFF
            // give "0A-FF", and removing the dashes leaves "0AFF", the same form
            // GetFileChecksumAsync builds with X2.
            return BitConverter.ToString(hashBytes).Replace("-", string.Empty);
        }

        /// <summary>
        /// Writes newValue into a property through reflection, converting it to the property's type
        /// with the invariant culture. For Nullable&lt;T&gt; the conversion targets T, so a value
        /// for an int? property is converted to int before being stored.
        /// </summary>
        protected void SetValue(BaseEntity baseEntity, PropertyInfo propertyInfo, Type propertyType, object newValue)
        {
            var isNullable = false;
            // If it is NULLABLE, then get the underlying type. eg if "Nullable<int>" then this will return just "int"
            if (propertyType.IsGenericType && propertyType.GetGenericTypeDefinition().Equals(typeof(Nullable<>)))
            {
                propertyType = Nullable.GetUnderlyingType(propertyType);
                isNullable = true;
            }

            // Only nullable properties take null directly; for any other type a null newValue goes
            // on to Convert.ChangeType.
            if(isNullable && newValue == null)
            {
                propertyInfo.SetValue(baseEntity, null, null);
            } else
            {
                // The invariant culture keeps conversions of decimals and dates independent of the
                // server's regional settings. UpdatePropertiesAsync passes values it has already
                // parsed, so here they mostly keep their value and only change type.
                propertyInfo.SetValue(baseEntity, Convert.ChangeType(newValue, propertyType, CultureInfo.InvariantCulture), null);
            }
        }

        /// <summary>
        /// Loads all specification attributes on the first call. Later calls return the same list
        /// without querying again, until ClearVariables sets the field back to null.
        /// </summary>
        protected async Task<IList<SpecificationAttribute>> GetSpecificationAttributesAsync()
        {
            if (specificationAttributes == null)
            {
                specificationAttributes = await _specificationAttributeService.GetSpecificationAttributesAsync();
            }
            return specificationAttributes;
        }

        /// <summary>
        /// Queries the options for an attribute id only the first time that id is seen; afterwards
        /// the stored list is returned for that id, even when it is empty.
        /// </summary>
        protected async Task<IList<SpecificationAttributeOption>> GetSpecificationAttributeOptionsAsync(int specificationAttributeId)
        {
            if (!specificationAttributeOptions.ContainsKey(specificationAttributeId))
            {
                specificationAttributeOptions.Add(specificationAttributeId, await _specificationAttributeService.GetSpecificationAttributeOptionsBySpecificationAttributeAsync(specificationAttributeId));
            }
            return specificationAttributeOptions[specificationAttributeId];
        }

        /// <summary>
        /// The list is fetched with the discountType of the first call and then reused for every
        /// later call, whatever type they pass, until ClearVariables clears it.
        /// </summary>
        protected async Task<IList<Discount>> GetDiscountsAsync(DiscountType discountType)
        {
            if (allDiscounts == null)
            {
                allDiscounts = await _discountService.GetAllDiscountsAsync(discountType);
            }
            return allDiscounts;
        }

        /// <summary>
        /// Same lazy pattern for product attributes: one query, then the cached list until
        /// ClearVariables.
        /// </summary>
        protected async Task<IList<ProductAttribute>> GetProductAttributesAsync()
        {
            if (productAttributes == null)
            {
                productAttributes = await _productAttributeService.GetAllProductAttributesAsync();
            }
            return productAttributes;
        }

        /// <summary>
        /// Forwards to ZENDATRALogger only when showDebugInfo is set; otherwise the message is
        /// dropped.
        /// </summary>
        protected async Task LogMessageAsync(string message)
        {
            if (showDebugInfo)
            {
                await _zendatraLogger.LogMessageAsync(message);
            }
        }

        /// <summary>
        /// Resolves the row's language from its LanguageId column and stores the result on
        /// row.LanguageId, so later calls for the same row return at once. The column may hold a
        /// numeric id, a language name or a culture code. When nothing fits, the first tuple item
        /// is 0 and the second holds a message.
        /// </summary>
        protected async Task<(int, string)> GetLanguageIdAsync(RowItem row)
        {
            string errorMessage = "";

            // check is LanguageId stored in row value
            if (row.LanguageId != null)
            {
                // A value cached by an earlier call wins, including 0 from a failed lookup. In
                // that case the message is empty, so only the first call for a row reports why it
                // failed.
                return (row.LanguageId.Value, errorMessage);
            }

            var languageId = 0;
            // Exact, case-sensitive match on the column name "LanguageId".
            var languageKey = row.NewValues.FirstOrDefault(p => p.DestinationId.Equals("LanguageId"));
            // A missing or blank column caches 0 on the row and reports that no language was
            // configured.
            if (languageKey == null || string.IsNullOrWhiteSpace(languageKey.Value))
            {
                errorMessage = "You didn't configure LanguageId";
                row.LanguageId = languageId;
                return (languageId, errorMessage);
            }

            // A numeric value is taken only as an id. If no language has that id, the method fails
            // without trying names; for example "7" with no language 7 gives (0, "Wrong
            // LanguageId='7'").
            if (int.TryParse(languageKey.Value, out languageId))
            {
                var language = await _languageService.GetLanguageByIdAsync(languageId);
                if (language == null)
                {
                    errorMessage = "Wrong LanguageId='" + languageKey.Value + "'";
                    row.LanguageId = 0;
                    return (0, errorMessage);
                }

                row.LanguageId = language.Id;
                return (languageId, errorMessage);
            }

            // Find language by Name or Culture
            var allLanguages = await _languageService.GetAllLanguagesAsync(true);
            // Non-numeric values are first matched against names, ignoring case, among all
            // languages, unpublished ones included.
            var languageByNameOrCulture = allLanguages.FirstOrDefault(l => l.Name.Equals(languageKey.Value, StringComparison.InvariantCultureIgnoreCase));
            if(languageByNameOrCulture == null)
            {
                // Only then against culture codes, so "EN-us" finds the language whose
                // LanguageCulture is en-US when no language name equals that text.
                languageByNameOrCulture = allLanguages.FirstOrDefault(l => l.LanguageCulture.Equals(languageKey.Value, StringComparison.InvariantCultureIgnoreCase));
            }

            // Neither a name nor a culture matched; 0 is cached on the row, as on the other
            // failure paths.
            if (languageByNameOrCulture == null)
            {
                errorMessage = "Wrong Language Value = " + languageKey.Value;
                row.LanguageId = 0;
                return (0, errorMessage);
            }


            row.LanguageId = languageByNameOrCulture.Id;
            return (languageByNameOrCulture.Id, errorMessage);
            
        }

        /// <summary>
        /// Reads the "Discount" column and returns the matching discounts from the cached list.
        /// Keys are separated by '|', and each is looked up by id and then by name. Keys that match
        /// nothing are dropped without an error, so the returned message is empty on every path.
        /// </summary>
        protected async Task<(IList<Discount>, string)> GetDiscountsByIdAsync(RowItem row, DiscountType discountType)
        {
            var discounts = new List<Discount>();
            var errorMessage = "";
            var discountKey = row.NewValues.FirstOrDefault(p => p.DestinationId.Equals("Discount"));
            if (discountKey == null || string.IsNullOrWhiteSpace(discountKey.Value))
            {
                return (discounts, errorMessage);
            }

            var debug = new StringBuilder();
            debug.AppendLine($"GetDiscountsById. discountKey={discountKey.Value}");
            var allDiscounts = await GetDiscountsAsync(discountType);
            // A single key is passed as written, with no trimming, while each key of a '|' list is
            // trimmed. For example, " 5 | Summer" yields the keys "5" and "Summer".
            if (!discountKey.Value.Contains('|'))
            {
                var discount = await GetDiscountAsync(allDiscounts, discountKey.Value);
                if (discount != null)
                {
                    discounts.Add(discount);
                }
            }
            else
            {
                // RemoveEmptyEntries drops empty pieces such as the one between "||". A piece made
                // only of spaces survives, is trimmed to an empty key and is looked up like any
                // other.
                var tmpvalues = discountKey.Value.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var tmlwholeKey in tmpvalues)
                {
                    var discount = await GetDiscountAsync(allDiscounts, tmlwholeKey.Trim());
                    if (discount != null)
                    {
                        discounts.Add(discount);
                    }
                }
            }

            // The debug text is assembled only when it will actually be logged.
            if (showDebugInfo)
            {
                foreach (var d in discounts)
                {
                    debug.AppendLine($" discount Id={d.Id}, Name={d.Name}");
                }
                await LogMessageAsync(debug.ToString());
            }

            return (discounts, errorMessage);
        }

        /// <summary>
        /// Searches the cached discount list only, with no database query. A numeric key is tried
        /// as an id first. If that finds nothing, or the key isn't numeric, the key is compared
        /// with discount names ignoring case, so a discount named "10" is still found by the key
        /// "10" when no discount has id 10. When several names match, the first in the list is
        /// returned.
        /// </summary>
        private async Task<Discount> GetDiscountAsync(IList<Discount> allDiscounts, string key)
        {
            Discount discount = null;
            var discountId = 0;
            if (int.TryParse(key, out discountId))
            {
                discount = allDiscounts.FirstOrDefault(d => d.Id == discountId);
            }
            if (discount == null)
            {
                // Find discount by Name
                discount = allDiscounts.FirstOrDefault(d => d.Name.Equals(key, StringComparison.InvariantCultureIgnoreCase));
            }
            return discount;
        }

        /// <summary>
        /// Tells whether a column is handled by dedicated code rather than written as a plain
        /// property or localized value; UpdatePropertiesAsync and SaveLocalizedValueAsync skip
        /// columns for which it returns true.
        /// </summary>
        private bool IsBaseField(string destinationId)
        {
            // The array is rebuilt on each call, and membership is an exact, case-sensitive
            // comparison.
            var baseFields = new[]
            {
                "None", "Key", "Picture", "PictureAltAttribute", "PictureTitleAttribute", "PictureDisplayOrder",
                "ImageSquaresPicture", "ParentGroupedProduct", "DefaultValueSpecificationAttributeAllowFiltering",
                "DefaultValueSpecificationAttributeShowOnProductPage", "Category", "Manufacturer", "Vendor",
                "CustomerRoleId", "CustomerRole", "Discount", "Language", "SeName", "ParentCategory",
                "SpecificationAttribute", "SpecificationAttributeOption", "ProductAttribute", "Download",
                "SampleDownload", "TaxCategory", "DownloadURL", "SampleDownloadURL", "AttributeTypeId",
                "AttributeValueTypeId", "AssociatedProductId"
            };
            if (baseFields.Contains(destinationId))
            {
                return true;
            }

            // The prefixes cover columns named per target, e.g. "Store3" and "Acl2" for
            // SaveStoreMappingValueAsync and SaveAclMappingValueAsync. "StoreId" is excluded so it
            // can still be set as an ordinary property.
            return destinationId.StartsWith("SpecificationAttribute")
                || destinationId.StartsWith("ProductAttribute")
                || (destinationId.StartsWith("Store") && !destinationId.Equals("StoreId"))
                || destinationId.StartsWith("Acl");
        }

        /// <summary>
        /// Extension point for derived importers: returning true for a column keeps
        /// UpdatePropertiesAsync from setting it. SaveLocalizedValueAsync doesn't consult it.
        /// </summary>
        protected virtual bool IsLinkedFields(string destinationId)
        {
            return false;
        }

        /// <summary>
        /// Loads picture bytes from a web URL or a local path and works out their MIME type. It
        /// returns (bytes, content type, "") on success, or (null, type, HTML-formatted message) on
        /// failure. Exceptions are caught, logged and turned into that message.
        /// </summary>
        private async Task<(byte[], string, string)> GetPictureBinaryAsync(string url)
        {
            var contentType = "";
            var errorMessage = "";
            try
            {
                byte[] fileContent;
                // Anything IsUrl rejects is read as a file path through the nop file provider.
                if (url.IsUrl())
                {
                    // Uses the client registered under nopCommerce's default HTTP client name; the
                    // whole body is read into memory before its content type is examined.
                    var client = _httpClientFactory.CreateClient(NopHttpDefaults.DefaultHttpClient);

                    HttpResponseMessage resp = await client.GetAsync(url);
                    fileContent = await resp.Content.ReadAsByteArrayAsync();

                    // Set to image/jpeg if not image/* format
                    contentType = resp.Content.Headers.ContentType.MediaType;
                    // For servers that send application/octet-stream, the type is guessed from the
                    // URL's extension. For example, ".../photo.PNG" becomes image/png because the
                    // URL is lowercased first. An unrecognised extension leaves octet-stream,
                    // which the check below rejects.
                    if (contentType == MimeTypes.ApplicationOctetStream)
                    {
                        // The JPEG test stands apart from the else-if chain after it; since all
                        // the extensions differ, at most one branch sets the type.
                        if (url.ToLower().EndsWith(".jpeg") || url.ToLower().EndsWith(".jpg") || url.ToLower().EndsWith(".jpe") || url.ToLower().EndsWith(".jfif") || url.ToLower().EndsWith(".pjpeg") || url.ToLower().EndsWith(".pjp"))
                        {
                            contentType = MimeTypes.ImageJpeg;
                        }
                        if (url.ToLower().EndsWith(".png"))
                        {
                            contentType = MimeTypes.ImagePng;
                        } else if (url.ToLower().EndsWith(".webp"))
                        {
                            contentType = MimeTypes.ImageWebp;
                        }else if (url.ToLower().EndsWith(".tiff") || url.ToLower().EndsWith(".tif") )
                        {
                            contentType = MimeTypes.ImageTiff;
                        } else if (url.ToLower().EndsWith(".bmp"))
                        {
                            contentType = MimeTypes.ImageBmp;
                        }else if (url.ToLower().EndsWith(".gif"))
                        {
                            contentType = MimeTypes.ImageGif;
                        }
                    }
                    // Only these six image types are accepted from the web; any other header
                    // value, such as text/html, returns an error naming the type and the URL.
                    var supportedContentTypes = new string[] { MimeTypes.ImageBmp, MimeTypes.ImageGif, MimeTypes.ImageJpeg, MimeTypes.ImagePng, MimeTypes.ImageTiff, MimeTypes.ImageWebp };
                    if (!supportedContentTypes.Contains(contentType))
                    {
                        errorMessage = string.Format(" - <span style=\"color: red;\">Error</span> Wrong picture format '{0}', url={1}.", contentType, url);
                        return (null, contentType, errorMessage);
                    }

                }
                else
                {
                    // Local paths go through the nop file provider; for zip uploads,
                    // ImportPictureAsync has already turned the name into a path.
                    if (!_fileProvider.FileExists(url))
                    {
                        errorMessage = string.Format(" - <span style=\"color: red;\">Error</span> The file '{0}' doesn't exist.", url);
                        return (null, contentType, errorMessage);
                    }

                    fileContent = await _fileProvider.ReadAllBytesAsync(url);
                    // The extension includes its dot and is lowercased, so "A.JPG" maps through
                    // ".jpg". An unlisted or missing extension leaves contentType empty.
                    var ext = _fileProvider.GetFileExtension(url);
                    if (!string.IsNullOrEmpty(ext))
                    {
                        ext = ext.ToLowerInvariant();
                    }
                    switch (ext)
                    {
                        case ".jpeg":
                        case ".jpg":
                        case ".jpe":
                        case ".jfif":
                        case ".pjpeg":
                        case ".pjp":
                            contentType = MimeTypes.ImageJpeg;
                            break;
                        case ".png":
                            contentType = MimeTypes.ImagePng;
                            break;
                        case ".webp":
                            contentType = MimeTypes.ImageWebp;
                            break;
                        case ".tiff":
                        case ".tif":
                            contentType = MimeTypes.ImageTiff;
                            break;
                        case ".bmp":
                            contentType = MimeTypes.ImageBmp;
                            break;
                        case ".gif":
                            contentType = MimeTypes.ImageGif;
                            break;
                    }
                }

                // Reached by file paths whose extension isn't listed; web downloads already have a
                // supported type at this point.
                if(string.IsNullOrWhiteSpace(contentType))
                {
                    errorMessage = string.Format(" - <span style=\"color: red;\">Error</span> Wrong picture format '{0}'.", url);
                    return (null, contentType, errorMessage);
                }

                return (fileContent, contentType, errorMessage);
            }
            catch (Exception ex)
            {
                // The reason goes back to the caller for the import report, and the full exception
                // goes to the nopCommerce log.
                errorMessage = string.Format(" - <span style=\"color: red;\">Error</span> Can't read picture '{0}'. Error '{1}'.", url, ex.Message);
                await EngineContext.Current.Resolve<ILogger>().ErrorAsync(string.Format("Error. Can't read the picture '{0}' from the folder.", url), ex, null);
                return (null, contentType, errorMessage);
            }
        }

        /// <summary>
        /// Computes the SHA1 of a file on disk as uppercase hex, the same text form CreateHash
        /// produces, so folder-stored pictures can be compared with new picture bytes. The file is
        /// opened read-only and streamed through a buffer rather than read whole.
        /// </summary>
        private async Task<string> GetFileChecksumAsync(string fileName)
        {

            using (var fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                using (var bs = new BufferedStream(fs))
                {
                    using (var sha1 = new SHA1Managed())
                    {
                        var hash = await sha1.ComputeHashAsync(bs);
                        var formatted = new StringBuilder(2 * hash.Length);
                        foreach (var b in hash)
                        {
                            // X2 gives two uppercase hex digits per byte; for example, 10 becomes
                            // "0A".
                            formatted.AppendFormat("{0:X2}", b);
                        }
                        return formatted.ToString();
                    }
                }
            }
        }

        /// <summary>
        /// Returns uppercase SHA1 hashes of database-stored pictures for the given ids, taking
        /// allPictureHashs first and computing only the rest. Ids with no PictureBinary row are
        /// absent from the result. On any error it logs and returns an empty dictionary, so the
        /// caller treats the new picture as unseen instead of failing.
        /// </summary>
        private async Task<IDictionary<int, string>> GetPictureHashAsync(int[] ids)
        {
            var pictureHashes = new Dictionary<int, string>();
            if (!ids.Any())
            {
                return pictureHashes;
            }

            // get from memory
            var unknownPicturesIds = new List<int>();
            foreach (var id in ids)
            {
                if (allPictureHashs.ContainsKey(id))
                {
                    pictureHashes.Add(id, allPictureHashs[id]);
                }
                else
                {
                    unknownPicturesIds.Add(id);
                }
            }

            // Every id was cached, so no query runs.
            if (!unknownPicturesIds.Any())
            {
                return pictureHashes;
            }

            // The HASHBYTES query is tried only on an MS SQL data provider, and there only when
            // UseSQLServer2014 is false; every other provider hashes in memory.
            var sqlServerVersion14Only = true;
            if (_nopDataProvider is MsSqlNopDataProvider)
            {
                sqlServerVersion14Only = this.useSQLServer2014;
            }
            try
            {
                if (sqlServerVersion14Only)
                {
                    // Loads the full binaries of the uncached pictures and hashes them here, so
                    // every such image's bytes come from the database.
                    var pictures = await _pictureBinaryRepository.Table.Where(pb => unknownPicturesIds.Contains(pb.PictureId)).ToListAsync();
                    foreach (var p in pictures)
                    {
                        // Only ids missing from the cache reach this point, which keeps Add from
                        // meeting a key that is already present.
                        var hashOld = CreateHash(p.BinaryData.ToArray(), DefaultHashAlgorithm);
                        allPictureHashs.Add(p.PictureId, hashOld);
                        pictureHashes.Add(p.PictureId, hashOld);
                    }
                }
                else
                {
                    // Create hash for each picture
                    var sql = "SELECT [PictureId], HASHBYTES('sha1', [BinaryData]) as [Hash] FROM [PictureBinary] where [PictureId] in ({0})";
                    // The id list is formatted into the IN clause as integers; for example, ids 3,
                    // 7 and 9 give "in (3, 7, 9)". Aggregate needs at least one item, which the
                    // early return above guarantees.
                    sql = string.Format(sql, string.Join(", ", unknownPicturesIds.Select(p => p.ToString()).Aggregate((all, current) => all + ", " + current)));
                    // SQL Server hashes each binary and returns only PictureId and the 20-byte
                    // digest, which are mapped onto PictureHash.
                    var hashBinaryDatas = await _nopDataProvider.QueryAsync<PictureHash>(sql, new LinqToDB.Data.DataParameter[] { });
                    foreach (var p in hashBinaryDatas)
                    {
                        // Converted to the same uppercase, dash-free hex that CreateHash returns.
                        var hashOld = BitConverter.ToString(p.Hash).Replace("-", string.Empty);
                        allPictureHashs.Add(p.PictureId, hashOld);
                        pictureHashes.Add(p.PictureId, hashOld);
                    }
                }
            }
            catch (Exception exc)
            {
                if (showDebugInfo)
                {
                    await LogMessageAsync(string.Format("Error. Can't calculate hash of existing pictures '{0}' from the folder. message={1}", string.Join(',', ids), exc.Message));
                }
                await EngineContext.Current.Resolve<ILogger>().ErrorAsync(string.Format("Error. Can't calculate hash of existing pictures '{0}' from the folder.", string.Join(',', ids)), exc);
                // Partial results gathered before the failure are dropped, including hashes
                // already found in the cache for the requested ids.
                pictureHashes = new Dictionary<int, string>();
            }

            return pictureHashes;
        }

        /// <summary>
        /// Hashes folder-stored pictures by reading each picture's main file under images. Ids with
        /// no picture record are skipped. Nothing is cached, so every call reads the files again.
        /// </summary>
        private async Task<IDictionary<int, string>> GetPictureHashFileAsync(int[] ids)
        {
            var pictureHashes = new Dictionary<int, string>();
            foreach (var pictureId in ids)
            {
                var picture = await _pictureService.GetPictureByIdAsync(pictureId);
                if (picture != null)
                {
                    var fileExtension = await _pictureService.GetFileExtensionFromMimeTypeAsync(picture.MimeType);
                    // The file name is the id padded to seven digits, then "_0" and the extension
                    // for the picture's MIME type; for example, id 42 stored as image/png gives
                    // "0000042_0.png".
                    var fileName = $"{pictureId:0000000}_0.{fileExtension}";
                    var filePath = _fileProvider.GetAbsolutePath("images", fileName);
                    // When no file exists at the first path and that path repeats wwwroot, the
                    // doubled segment is collapsed to one. The replacement uses backslashes, so it
                    // only matches Windows-style paths.
                    if (!_fileProvider.FileExists(filePath) && filePath.Contains("\\wwwroot\\wwwroot\\images\\"))
                    {
                        filePath = filePath.Replace("\\wwwroot\\wwwroot\\images\\", "\\wwwroot\\images\\");
                    }
                    // A missing file surfaces as an exception from FileStream, and it isn't caught
                    // in this method.
                    pictureHashes.Add(pictureId, await GetFileChecksumAsync(filePath));
                }
            }

            return pictureHashes;
        }

        /// <summary>
        /// Decides whether new picture bytes are already among the given existing pictures. It
        /// returns (true, hash to cache, 0) when the picture should be inserted, or (false, "", id
        /// of a matching picture) when one can be reused. Both the raw bytes and the bytes after
        /// the picture service's validation are hashed, so a match is found whether the stored copy
        /// holds the original or the validated form.
        /// </summary>
        private async Task<(bool, string, int)> CheckPictureInDbAsync(IList<int> ids, string mimeType, byte[] newPictureBinary, StringBuilder debug)
        {
            var picturehash = "";
            var existingPictureId = 0;
            // With no candidate ids there is nothing to compare, so the picture is inserted and no
            // hash is returned, which leaves it out of allPictureHashs.
            if (!ids.Any())
            {
                return (true, picturehash, existingPictureId);
            }
            IDictionary<int, string> pictureHashes = new Dictionary<int, string>();
            var newImageHash = "";
            var newValidatedImageHash = "";

            // Database storage compares against hashes of PictureBinary rows; folder storage
            // compares against hashes of the image files.
            if (await _pictureService.IsStoreInDbAsync())
            {
                debug.AppendLine("  pictures store in DB");
                newImageHash = CreateHash(newPictureBinary.ToArray(), DefaultHashAlgorithm);
                // The validated form is hashed separately from the raw bytes, and the comparison
                // below accepts either one.
                var validatedPictureBinary = await _pictureService.ValidatePictureAsync(newPictureBinary, mimeType);
                newValidatedImageHash = CreateHash(validatedPictureBinary.ToArray(), DefaultHashAlgorithm);
                pictureHashes = await GetPictureHashAsync(ids.ToArray());
            } else
            {
                debug.AppendLine("  pictures store in the folder");
                newImageHash = CreateHash(newPictureBinary, DefaultHashAlgorithm);
                var validatedPictureBinary = await _pictureService.ValidatePictureAsync(newPictureBinary, mimeType);
                newValidatedImageHash = CreateHash(validatedPictureBinary, DefaultHashAlgorithm);
                pictureHashes = await GetPictureHashFileAsync(ids.ToArray());
            }

            if (ids.Any())
            {
                debug.AppendLine($"  existing picture Ids={string.Join(",", ids)}");
                debug.AppendLine("  hash of old pictures");
                foreach (var kv in pictureHashes)
                {
                    debug.AppendLine($"  - {kv}");
                }
            }
            debug.AppendLine($"  newImageHash={newImageHash}");
            debug.AppendLine($"  newValidatedImageHash={newValidatedImageHash}");

            // Either hash matching any candidate counts as already loaded.
            if (pictureHashes.Any(p => p.Value == newImageHash || p.Value == newValidatedImageHash))
            {
                debug.AppendLine("  The picture was loaded before");
                debug.AppendLine("  The list of old pictures");
                foreach (var kv in pictureHashes)
                {
                    debug.Append($"  {kv.Key}:{kv.Value}");
                    // When several candidates match, existingPictureId ends as the last match in
                    // the dictionary's enumeration.
                    if (kv.Value == newImageHash)
                    {
                        debug.Append(" = (newImageHash)");
                        existingPictureId = kv.Key;
                    }
                    else if (kv.Value == newValidatedImageHash)
                    {
                        debug.Append(" = (newValidatedImageHash)");
                        existingPictureId = kv.Key;
                    }
                    debug.AppendLine();
                }
                // picturehash is still empty here, so nothing new is cached for a reused picture.
                return (false, picturehash, existingPictureId);
            }
            debug.AppendLine($"  This is a new picture with hash={newValidatedImageHash}.");
            // The validated hash, not the raw one, is returned for caching under the new picture's
            // id.
            picturehash = newValidatedImageHash;
            return (true, picturehash, existingPictureId);
        }

        /// <summary>
        /// Reads the "Category" column and resolves each '|'-separated key, trimmed, to a category,
        /// first by numeric id and then by name. Unresolved keys are skipped and the message stays
        /// empty, so callers get no signal about keys that matched nothing.
        /// </summary>
        protected async Task<(IList<Category>, string)> GetCategoriesByIdAsync(RowItem row)
        {
            var categories = new List<Category>();
            var errorMessage = "";
            var categoryKey = row.NewValues.FirstOrDefault(p => p.DestinationId.Equals("Category"));
            if (categoryKey == null || string.IsNullOrWhiteSpace(categoryKey.Value))
            {
                return (categories, errorMessage);
            }

            var debug = new StringBuilder();
            debug.AppendLine($"GetCategoriesById. categoryKey={categoryKey.Value}");
            var tmpKeys = new List<string>();
            if (!categoryKey.Value.Contains('|'))
            {
                tmpKeys.Add(categoryKey.Value);
            }
            else
            {
                tmpKeys = categoryKey.Value.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            }

            foreach (var tmlwholeKey in tmpKeys)
            {
                Category category = null;
                var id = 0;
                var tmlKey = tmlwholeKey.Trim();
                if (int.TryParse(tmlKey, out id))
                {
                    // An id that doesn't exist falls through to a name search with the same text;
                    // for example, "12" is tried as id 12 and then as a category named "12".
                    category = await _categoryService.GetCategoryByIdAsync(id);
                }
                if (category == null)
                {
                    // Name lookup goes through the category service, whose matching rules decide
                    // case sensitivity and which category wins when names repeat.
                    category = await _categoryService.GetCategoryByNameAsync(tmlKey);
                }
                if (category != null)
                {
                    categories.Add(category);
                }
            }

            if (showDebugInfo)
            {
                foreach (var c in categories)
                {
                    debug.AppendLine($" category.Id={c.Id}");
                }
                await LogMessageAsync(debug.ToString());
            }

            return (categories, errorMessage);
        }

        /// <summary>
        /// Same rules as GetCategoriesByIdAsync, applied to the "Manufacturer" column and the
        /// manufacturer service.
        /// </summary>
        protected async Task<(IList<Manufacturer>, string)> GetManufacturersByIdAsync(RowItem row)
        {
            var manufacturers = new List<Manufacturer>();
            var errorMessage = "";
            var manufacturerKey = row.NewValues.FirstOrDefault(p => p.DestinationId.Equals("Manufacturer"));
            if (manufacturerKey == null || string.IsNullOrWhiteSpace(manufacturerKey.Value))
            {
                return (manufacturers, errorMessage);
            }

            var debug = new StringBuilder();
            debug.AppendLine($"GetManufacturerById. manufacturerKey={manufacturerKey.Value}");
            var tmpKeys = new List<string>();
            if (!manufacturerKey.Value.Contains('|'))
            {
                tmpKeys.Add(manufacturerKey.Value);
            }
            else
            {
                tmpKeys = manufacturerKey.Value.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            }

            foreach (var tmlwholeKey in tmpKeys)
            {
                Manufacturer manufacturer = null;
                var id = 0;
                var tmlKey = tmlwholeKey.Trim();
                if (int.TryParse(tmlKey, out id))
                {
                    manufacturer = await _manufacturerService.GetManufacturerByIdAsync(id);
                }
                if (manufacturer == null)
                {
                    manufacturer = await _manufacturerService.GetManufacturerByNameAsync(tmlKey);
                }
                if (manufacturer != null)
                {
                    manufacturers.Add(manufacturer);
                }
            }

            if (showDebugInfo)
            {
                foreach (var c in manufacturers)
                {
                    debug.AppendLine($" manufacturer.Id={c.Id}");
                }
                await LogMessageAsync(debug.ToString());
            }

            return (manufacturers, errorMessage);
        }

        /// <summary>
        /// Finds products whose field, chosen by productKey, equals valueKey. It returns null
        /// rather than an empty list when the value is blank, is not a number for an Id key, or is
        /// 0, so callers must check for null. Sku and Id yield at most one product; Gtin, part
        /// number and name may yield several.
        /// </summary>
        protected async Task<(IList<Product>, string)> GetProductsAsync(ProductKey productKey, string valueKey)
        {
            var errorMessage = "";
            if (string.IsNullOrWhiteSpace(valueKey))
            {
                return (null, errorMessage);
            }

            var products = new List<Product>();

            if (showDebugInfo) { await LogMessageAsync($"InsertEntityAbstract. GetProducts. productKey={productKey}, valueKey={valueKey}"); }

            switch (productKey)
            {
                case ProductKey.Id:
                    {
                        var id = 0;
                        if (!int.TryParse(valueKey, out id))
                        {
                            errorMessage = $"Product ID was wrong value '{valueKey}'";
                            return (null, errorMessage);
                        }

                        // Id 0 is treated as no key and returns without an error message.
                        if (id == 0)
                        {
                            return (null, errorMessage);
                        }

                        var product = await _productService.GetProductByIdAsync(id);
                        if (product != null)
                        {
                            products.Add(product);
                        }
                    }
                    break;
                case ProductKey.Sku:
                    {
                        var product = await _productService.GetProductBySkuAsync(valueKey);
                        if (product != null)
                        {
                            products.Add(product);
                        }
                    }
                    break;
                case ProductKey.Gtin:
                    products.AddRange(await _productService.GetProductsByGtinAsync(valueKey));
                    break;
                case ProductKey.ManufacturerPartNumber:
                    products.AddRange(await _productService.GetProductsByManufacturerPartNumberAsync(valueKey));
                    break;
                case ProductKey.Name:
                    products.AddRange(await _productService.GetProductsByNameAsync(valueKey));
                    break;
            }
            // A ProductKey value not listed in the switch leaves the list empty.
            return (products, errorMessage);
        }

        /// <summary>
        /// Resolves the products referenced by a related-product or cross-sell row, using the
        /// template's ProductKey to read each '|'-separated key. A product found by more than one
        /// key appears once.
        /// </summary>
        protected async Task<(IList<Product>, string)> GetProductsByIdAsync(ImportTemplate importTemplate, RowItem row)
        {
            IList<Product> products = new List<Product>();
            var errorMessage = "";
            var relatedProductKey = "";

            // The column read depends on the template's entity type. For any other entity type the
            // name stays empty, and the lookup searches for DestinationId "".
            if (importTemplate.EntityType == EntityType.RelatedProduct)
            {
                relatedProductKey = "RelatedProductKey";
            }
            else if (importTemplate.EntityType == EntityType.CrossSellProduct)
            {
                relatedProductKey = "CrossSellProductKey";
            }

            var relatedProduct = row.NewValues.FirstOrDefault(p => p.DestinationId.Equals(relatedProductKey));
            if (relatedProduct == null || string.IsNullOrWhiteSpace(relatedProduct.Value))
            {
                return (products, errorMessage);
            }

            var debug = new StringBuilder();
            debug.AppendLine($"GetProductsById. relatedProductKey={relatedProduct.Value}");
            var tmpKeys = new List<string>();
            if (!relatedProduct.Value.Contains('|'))
            {
                tmpKeys.Add(relatedProduct.Value);
            }
            else
            {
                tmpKeys = relatedProduct.Value.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            }

            foreach (var tmlwholeKey in tmpKeys)
            {
                // Keys are passed untrimmed. Per-key errors from GetProductsAsync go only to the
                // debug log, and the returned message stays empty.
                var (tmpProdcts, tmpErrorMessage) = await GetProductsAsync(importTemplate.ProductKey, tmlwholeKey);
                if (!string.IsNullOrEmpty(tmpErrorMessage))
                {
                    debug.AppendLine($" value={tmlwholeKey}, errorMessage={tmpErrorMessage}");
                }
                if (tmpProdcts != null)
                    foreach (var tmppropduct in tmpProdcts)
                    {
                        // Uniqueness is by id, so the keys "A|A" give one product.
                        if (!products.Any(p => p.Id == tmppropduct.Id))
                        {
                            products.Add(tmppropduct);
                        }
                    }
            }

            if (showDebugInfo)
            {
                foreach (var p in products)
                {
                    debug.AppendLine($" product.Id={p.Id}");
                }
                await LogMessageAsync(debug.ToString());
            }

            return (products, errorMessage);
        }

        /// <summary>
        /// Imports the picture named in the column key, "Picture" by default, comparing it only
        /// against pictureId. A blank column returns (null, "") without touching any picture.
        /// </summary>
        protected async Task<(Picture, string)> ImportOnePictureAsync(ImportTemplate importTemplate, RowItem row, string seoname, int pictureId, string key = "Picture")
        {
            var newValue = row.NewValues.FirstOrDefault(p => p.DestinationId.Equals(key));
            if (newValue == null || string.IsNullOrWhiteSpace(newValue.Value))
            {
                return (null, "");
            }
            // productId 0 keeps product pictures out of the comparison. The id of a matching
            // existing picture is discarded, so a reused picture comes back as a null picture with
            // an empty message.
            var (picture, errorMessage, existingPictureId) = await ImportPictureAsync(importTemplate, row, seoname, 0, pictureId, newValue.Value);
            return (picture, errorMessage);
        }

        /// <summary>
        /// Loads a picture and skips it when its hash matches pictureId or any picture of
        /// productId; otherwise it inserts the picture. It returns the inserted picture, or null
        /// plus existingPictureId when an identical picture is reused. In the reused case, changed
        /// alt or title texts are written to that picture.
        /// </summary>
        protected async Task<(Picture, string, int)> ImportPictureAsync(ImportTemplate importTemplate, RowItem row, string seoname, int productId, int pictureId, string pictureValue)
        {
            if (string.IsNullOrWhiteSpace(pictureValue))
            {
                return (null, "", 0);
            }

            var debug = new StringBuilder();
            debug.AppendLine($"ImportPicture. picture={pictureValue}, seoname={seoname}, productId={productId}, pictureId={pictureId}");
            var existingPictureId = 0;
            Picture picture = null;
            // For zip uploads, a non-URL value is a name inside the uploaded archive, and
            // UploadZipFileHelper turns it into a file path.
            if (importTemplate.FileSource == FileSource.UploadZipFile && !pictureValue.IsUrl())
            {
                pictureValue = UploadZipFileHelper.GetFilePath(importTemplate, pictureValue);

            }
            // A null binary means loading failed; its message is returned, and no comparison or
            // insert happens.
            var (newPictureBinary, contentType, errorMessage) = await GetPictureBinaryAsync(pictureValue);
            if (newPictureBinary != null)
            {
                var productsImagesIds = new List<int>();
                // Zero ids mean none. With both ids zero the candidate list is empty, and the
                // picture is inserted without a duplicate check.
                if(pictureId != 0)
                {
                    productsImagesIds.Add(pictureId);
                }
                if (productId != 0)
                {
                    productsImagesIds.AddRange((await _productService.GetProductPicturesByProductIdAsync(productId)).Select(p => p.PictureId));
                }

                var (insertPicture, picturehash, existingPictureIdTmp) = await CheckPictureInDbAsync(productsImagesIds, contentType, newPictureBinary, debug);
                existingPictureId = existingPictureIdTmp;
                RowItem.NewValue altAttribute;
                RowItem.NewValue titleAttribute;
                // Product picture templates name the columns AltAttribute and TitleAttribute,
                // while other templates prefix them with Picture. The prefixed names are listed in
                // IsBaseField, so they aren't written as entity properties.
                if (importTemplate.EntityType == EntityType.ProductPicture)
                {
                    altAttribute = row.NewValues.FirstOrDefault(p => p.DestinationId.Equals("AltAttribute"));
                    titleAttribute = row.NewValues.FirstOrDefault(p => p.DestinationId.Equals("TitleAttribute"));
                }
                else
                {
                    altAttribute = row.NewValues.FirstOrDefault(p => p.DestinationId.Equals("PictureAltAttribute"));
                    titleAttribute = row.NewValues.FirstOrDefault(p => p.DestinationId.Equals("PictureTitleAttribute"));
                }
                // Before the insert, the picture service derives the SEO file name from seoname.
                if (insertPicture)
                {
                    try
                    {
                        picture = await _pictureService.InsertPictureAsync(newPictureBinary, contentType,
                            await _pictureService.GetPictureSeNameAsync(seoname),
                            altAttribute?.Value, titleAttribute?.Value, true);

                        // The hash is cached only after a successful insert with a real id, so
                        // later rows in the same run find this picture in memory.
                        if (picture != null && picture.Id != 0 && !string.IsNullOrEmpty(picturehash))
                        {
                            allPictureHashs.Add(picture.Id, picturehash);
                        }
                    }
                    catch (Exception ex)
                    {
                        errorMessage = string.Format(" - <span style=\"color: red;\">Error</span> Can't insert picture '{0}'. Error '{1}'.", pictureValue, ex.Message);
                        await EngineContext.Current.Resolve<ILogger>().ErrorAsync(string.Format("Error. Can't insert picture '{0}' from the folder.", pictureValue), ex);
                        return (null, errorMessage, 0);
                    }
                } else if (existingPictureId > 0)
                {
                    // Update alt and title attributes
                    if(titleAttribute != null || altAttribute != null)
                    {
                        // Reached only for a reused picture. A column present with a different
                        // value overwrites the stored alt or title text, and an empty string
                        // replaces it too. An absent column, or one whose Value is null, keeps the
                        // stored text, and nothing is saved when both texts already match.
                        var p = await _pictureService.GetPictureByIdAsync(existingPictureId);
                        if (p != null)
                        {
                            var changed = false;
                            var altValue = altAttribute?.Value;
                            var titleValue = titleAttribute?.Value;
                            if (altValue != null && !altValue.Equals(p.AltAttribute))
                            {
                                p.AltAttribute = altValue;
                                changed = true;
                            }
                            if (titleValue != null && !titleValue.Equals(p.TitleAttribute))
                            {
                                p.TitleAttribute = titleValue;
                                changed = true;
                            }
                            if (changed)
                            {
                                await _pictureService.UpdatePictureAsync(p);
                            }
                        }
                    }
                }
            }

            if (showDebugInfo)
            {
                if (!string.IsNullOrWhiteSpace(errorMessage))
                {
                    debug.AppendLine($" error={errorMessage}");
                }
                if (picture != null)
                {
                    debug.AppendLine($" picture.Id={picture.Id}");
                }
                await LogMessageAsync(debug.ToString());
            }

            // existingPictureId is 0 whenever a new picture was inserted or loading failed.
            return (picture, errorMessage, existingPictureId);
        }

        /// <summary>
        /// Creates a download from the column named pattern or from its companion pattern + "URL",
        /// e.g. "Download" with "DownloadURL", or "SampleDownload" with "SampleDownloadURL". It
        /// returns (null, "") when both are blank. The download service call receives the whole row
        /// and the pattern.
        /// </summary>
        protected async Task<(Download, string)> ImportDownloadAsync(RowItem row, string pattern /*Sample*/)
        {
            var newValue = row.NewValues.FirstOrDefault(p => p.DestinationId.Equals(pattern));
            var downloadUrl = row.NewValues.FirstOrDefault(p => p.DestinationId.Equals(pattern + "URL"));
            if ((newValue == null || string.IsNullOrWhiteSpace(newValue.Value)) && (downloadUrl == null || string.IsNullOrWhiteSpace(downloadUrl.Value)))
            {
                return (null, "");
            }
            var (download, errorMessage) = await _downloadService.InsertDownloadUrlAsync(row, pattern);
            if (showDebugInfo)
            {
                var debug = new StringBuilder();
                debug.AppendLine($"ImportDownload. download={newValue?.Value}, pattern={pattern}");
                if (!string.IsNullOrWhiteSpace(errorMessage))
                {
                    debug.AppendLine($" error={errorMessage}");
                }
                if (download != null)
                {
                    debug.AppendLine($" download.Id={download.Id}");
                }
                await LogMessageAsync(debug.ToString());
            }

            return (download, errorMessage);
        }

        /// <summary>
        /// Saves the entity's slug for languageId and returns the slug actually stored. A non-blank
        /// seName equal to the current active slug, ignoring case, returns without validating or
        /// saving. Otherwise nopCommerce validation may alter it, for example to keep it unique,
        /// before SaveSlugAsync runs.
        /// </summary>
        protected async Task<string> SaveSeNameAsync<T>(ImportTemplate importTemplate, T entity, string seName, string name, int languageId) where T : BaseEntity, ISlugSupported
        {
            if (!string.IsNullOrWhiteSpace(seName))
            {
                var entityName = entity.GetType().Name;
                var oldSlug = await _urlRecordService.GetActiveSlugAsync(entity.Id, entityName, languageId);
                if (seName.Equals(oldSlug, StringComparison.InvariantCultureIgnoreCase))
                {
                    return seName;
                }
            }

            // The last argument is ensureNotEmpty. It is true for languageId 0, so the standard
            // slug falls back to name, and false for localized slugs, which may stay empty.
            if (languageId != 0)
            {
                seName = await _urlRecordService.ValidateSeNameAsync<T>(entity, seName, name, false);
            }
            else
            {
                seName = await _urlRecordService.ValidateSeNameAsync<T>(entity, seName, name, true);
            }
            await _urlRecordService.SaveSlugAsync<T>(entity, seName, languageId);

            return seName;
        }

        /// <summary>
        /// Writes every plain column of the row as a localized value of entity in the row's
        /// language; LanguageId and base fields are skipped, and IsLinkedFields isn't consulted. It
        /// returns false with a reason when the language can't be resolved or a value fails. Values
        /// saved before a failure stay saved.
        /// </summary>
        protected async Task<(bool, string)> SaveLocalizedValueAsync<T>(ImportTemplate importTemplate, T entity, RowItem row) where T : BaseEntity, ILocalizedEntity
        {
            if (entity == null)
            {
                return (false, "");
            }

            var (languageId, errorMessage) = await GetLanguageIdAsync(row);
            if (showDebugInfo) { await LogMessageAsync($"GetLanguageIdAsync languageId={languageId}, errorMessage={errorMessage}"); }
            // Language 0 is rejected here, so standard-language values are never written through
            // this method.
            if (languageId == 0)
            {
                return (false, errorMessage);
            }

            var debug = new StringBuilder();
            debug.AppendLine($"SaveLocalizedValue Id={entity.Id}, languageId={languageId}, Type={entity.GetType().Name}");
            foreach (var nv in row.NewValues)
            {
                // don't update the LanguageId, it means the language code
                if (nv.DestinationId.Equals("LanguageId") || IsBaseField(nv.DestinationId))
                    continue;

                debug.AppendLine($"   DestinationId={nv.DestinationId}, newValue={nv.Value}");
                try
                {
                    // Values are read and saved by entity type name, with the column name used as
                    // the localized key.
                    var oldValue = await _importLocalizedEntityService.ReadLocalizedValueAsync(languageId, entity.Id, entity.GetType().Name, nv.DestinationId);
                    // Only changed values are saved. The comparison is exact and case-sensitive,
                    // so "Red" is written over "red".
                    if (!oldValue.Equals(nv.Value))
                    {
                        debug.AppendLine($", oldValue={oldValue}");
                        await _importLocalizedEntityService.SaveLocalizedValueImportAsync<T, string>(entity, nv.DestinationId, nv.Value, languageId);
                    }
                }
                catch (Exception exc)
                {
                    // if property not found
                    debug.AppendLine($"  Error (property={nv.DestinationId}) {exc.Message}");
                    if (showDebugInfo) { await LogMessageAsync(debug.ToString()); }
                    // The first failing column ends the loop, and the remaining columns aren't
                    // processed.
                    errorMessage = "Can't update property=" + nv.DestinationId + "-" + exc.Message;
                    return (false, errorMessage);
                }
            }

            if (showDebugInfo) { await LogMessageAsync(debug.ToString()); }
            return (true, errorMessage);
        }

        /// <summary>
        /// Applies "Store{id}" columns: a truthy value links entity to that store, while blank, "0"
        /// or "False" unlinks it. Mappings are inserted and deleted immediately. Afterwards
        /// LimitedToStores is set to whether any mapping remains, and true is returned only when
        /// that flag changed, telling the caller the entity needs saving.
        /// </summary>
        protected async Task<(bool, string)> SaveStoreMappingValueAsync<T>(ImportTemplate importTemplate, T entity, RowItem row) where T : BaseEntity, IStoreMappingSupported
        {
            if (entity == null)
            {
                return (false, "");
            }

            var errorMessage = "";
            var existingStoreMappings = await _storeMappingService.GetStoreMappingsAsync(entity);
            var debug = new StringBuilder();
            debug.AppendLine($"SaveStoreMappingValue Id={entity.Id}, Type={entity.GetType().Name}");
            var changed = false;

            foreach (var nv in row.NewValues)
            {
                // The prefix test is case-sensitive. "StoreId" passes it but is dropped below,
                // because "Id" doesn't parse as a number.
                if (!nv.DestinationId.StartsWith("Store"))
                    continue;

                debug.AppendLine($"   DestinationId={nv.DestinationId}, newValue={nv.Value}");
                var storeId = 0;
                // The id is the text after "Store", so "Store2" gives 2; non-numeric suffixes and
                // 0 are ignored.
                if (!int.TryParse(nv.DestinationId.Substring("Store".Length), out storeId)
                    || storeId == 0)
                {
                    continue;
                }

                var store = await _storeService.GetStoreByIdAsync(storeId);
                if (store == null)
                {
                    debug.AppendLine($"   Error. can't find store with ID={storeId}");
                    continue;
                }

                // Any value other than blank, "0" or "False" (ignoring case) counts as assign, so
                // both "no" and "1" link the store.
                if (string.IsNullOrWhiteSpace(nv.Value)
                    || nv.Value == "0"
                    || nv.Value.Equals("False", StringComparison.InvariantCultureIgnoreCase))
                {
                    var storeMappingToDelete = existingStoreMappings.FirstOrDefault(sm => sm.StoreId == store.Id);
                    if (storeMappingToDelete != null)
                    {
                        await _storeMappingService.DeleteStoreMappingAsync(storeMappingToDelete);
                        // The in-memory list is kept in step, so later columns and the final flag
                        // see the current mappings.
                        existingStoreMappings.Remove(storeMappingToDelete);
                        changed = true;
                    }
                }
                else
                {
                    if (existingStoreMappings.Count(sm => sm.StoreId == store.Id) == 0)
                    {
                        await _storeMappingService.InsertStoreMappingAsync<T>(entity, store.Id);
                        // The local copy has no database id; it exists only for the count above
                        // and the Any test below.
                        existingStoreMappings.Add(new StoreMapping() { EntityId = entity.Id, EntityName = entity.GetType().Name, StoreId = store.Id });
                        changed = true;
                    }
                }
            }

            if (changed)
            {
                var isLimitedToStores = existingStoreMappings.Any();
                if (entity.LimitedToStores != isLimitedToStores)
                {
                    debug.AppendLine($"   Updated new values.");
                    entity.LimitedToStores = isLimitedToStores;
                }
                else
                {
                    // Mapping rows may have changed even when false is returned; false only means
                    // LimitedToStores kept its value.
                    changed = false;
                }
            }

            if (showDebugInfo) { await LogMessageAsync(debug.ToString()); }
            return (changed, errorMessage);
        }

        /// <summary>
        /// Same scheme as SaveStoreMappingValueAsync, for "Acl{roleId}" columns. Records are added
        /// or removed immediately, SubjectToAcl follows whether any record remains, and true means
        /// only that this flag changed.
        /// </summary>
        protected async Task<(bool, string)> SaveAclMappingValueAsync<T>(ImportTemplate importTemplate, T entity, RowItem row) where T : BaseEntity, IAclSupported
        {
            var errorMessage = "";
            if (entity == null)
            {
                return (false, "");
            }

            var existingAclRecords = await _aclService.GetAclRecordsAsync(entity);
            // Roles, hidden ones included, are loaded once per call; stores, by contrast, are
            // fetched once per column.
            var allCustomerRoles = await _customerService.GetAllCustomerRolesAsync(true);
            var debug = new StringBuilder();
            debug.AppendLine($"SaveAclMappingValue Id={entity.Id}, Type={entity.GetType().Name}");
            var changed = false;
            foreach (var nv in row.NewValues)
            {
                if (!nv.DestinationId.StartsWith("Acl"))
                    continue;

                debug.AppendLine($"   DestinationId={nv.DestinationId}, newValue={nv.Value}");
                var customerRoleId = 0;
                // "Acl" columns with a non-numeric or zero suffix are skipped without a message.
                if (!int.TryParse(nv.DestinationId.Substring("Acl".Length), out customerRoleId)
                    || customerRoleId == 0)
                {
                    continue;
                }

                var customerRole = allCustomerRoles.FirstOrDefault(s => s.Id == customerRoleId);
                if (customerRole == null)
                {
                    debug.AppendLine($"   Error. can't find aclRole with ID={customerRoleId}");
                    continue;
                }

                // Same truthiness rule as for store mappings: blank, "0" and "False" remove a
                // record, and anything else adds one.
                if (string.IsNullOrWhiteSpace(nv.Value)
                    || nv.Value == "0"
                    || nv.Value.Equals("False", StringComparison.InvariantCultureIgnoreCase))
                {
                    var aclRecordToDelete = existingAclRecords.FirstOrDefault(acl => acl.CustomerRoleId == customerRole.Id);
                    if (aclRecordToDelete != null)
                    {
                        await _aclService.DeleteAclRecordAsync(aclRecordToDelete);
                        existingAclRecords.Remove(aclRecordToDelete);
                        changed = true;
                    }
                }
                else
                {
                    if (existingAclRecords.Count(acl => acl.CustomerRoleId == customerRole.Id) == 0)
                    {
                        await _aclService.InsertAclRecordAsync<T>(entity, customerRole.Id);
                        existingAclRecords.Add(new AclRecord() { EntityId = entity.Id, EntityName = entity.GetType().Name, CustomerRoleId = customerRole.Id });
                        changed = true;
                    }
                }
            }

            if (changed)
            {
                var isSubjectToAcl = existingAclRecords.Any();
                if (entity.SubjectToAcl != isSubjectToAcl)
                {
                    debug.AppendLine($"   Updated new values.");
                    entity.SubjectToAcl = isSubjectToAcl;
                }
                else
                {
                    changed = false;
                }
            }

            if (showDebugInfo) { await LogMessageAsync(debug.ToString()); }
            return (changed, errorMessage);
        }

        /// <summary>
        /// Check is Exists
        /// </summary>
        protected async Task<bool> CheckEntityAsync(ImportTemplate importTemplate, BaseEntity baseEntity)
        {
            //Insert only new entities
            if (baseEntity == null)
            {
                // A null baseEntity means no existing match for the row's key. Update-only
                // templates reject it, and other actions go on to insert.
                if (importTemplate.ImportAction == ImportAction.Update)
                {
                    if (showDebugInfo)
                    {
                        await LogMessageAsync($"Error. Can't update product. Can't find product with this Key ImportProductService. ImportEntity. baseEntity.Id={baseEntity?.Id}");
                    }
                    return false;
                }
            }
            else
            {
                // An existing match is rejected only by insert-only templates.
                if (importTemplate.ImportAction == ImportAction.Insert)
                {
                    if (showDebugInfo)
                    {
                        await LogMessageAsync($"Error. Can't insert product. Found product with this Key ImportProductService. ImportEntity. baseEntity.Id={baseEntity?.Id}");
                    }
                    return false;
                }
            }
            // Every other combination passes, including any action other than Insert and Update.
            return true;
        }

        /// <summary>
        /// Reads a column as a three-state flag. "1" or "true" gives true and "0" or "false" gives
        /// false, in any case. A missing, blank or other value, such as "yes" or " true" with a
        /// leading space, gives null.
        /// </summary>
        protected bool? GetBoleanValue(RowItem row, string token)
        {
            string value = row.NewValues.FirstOrDefault(p => p.DestinationId.Equals(token))?.Value;
            if (string.IsNullOrWhiteSpace(value))
            {
                return null;
            }

            value = value.ToLower();

            if (value == "1" || value.Equals("true"))
            {
                return true;
            }

            if (value == "0" || value.Equals("false"))
            {
                return false;
            }

            return null;
        }

        /// <summary>
        /// Copies plain columns onto entity properties of the same name through reflection, parsing
        /// each value for int, int?, bool, string, decimal, decimal?, DateTime or DateTime?. It
        /// returns true when at least one property changed; the entity is not saved here. The first
        /// value that fails to parse aborts with a message, and properties set before it stay
        /// changed in memory.
        /// </summary>
        protected async Task<(bool, string)> UpdatePropertiesAsync(ImportTemplate importTemplate, BaseEntity baseEntity, RowItem row)
        {
            var errorMessage = "";
            var importEntity = false;
            var sb = new StringBuilder();
            sb.AppendLine($" UpdateProperties importTemplate.Id={importTemplate.Id}, baseEntity.Id={baseEntity.Id}");

            foreach (var nv in row.NewValues)
            {
                // Base and linked fields are handled by other methods and are never set here.
                if (IsBaseField(nv.DestinationId) || IsLinkedFields(nv.DestinationId))
                    continue;

                try
                {
                    // Property lookup is case-sensitive and public-only; a column with no matching
                    // property is skipped without a message.
                    var propertyInfo = baseEntity.GetType().GetProperty(nv.DestinationId);
                    if (propertyInfo == null)
                        continue;

                    // Types outside this list, such as bool?, long or enums, are skipped without a
                    // message.
                    var type = propertyInfo.PropertyType;
                    if (type != typeof(int) && type != typeof(int?) && 
                        type != typeof(bool) && 
                        type != typeof(string) && 
                        type != typeof(decimal) && type != typeof(decimal?) && 
                        type != typeof(DateTime) && type != typeof(DateTime?))
                        continue;

                    sb.Append($"  nv.DestinationId={nv.DestinationId}");

                    var newValue = nv.Value;
                    sb.AppendLine($", propertyInfo={propertyInfo?.Name} - {propertyInfo.PropertyType}");
                    var oldValue = propertyInfo.GetValue(baseEntity);
                    sb.Append($" - old value={oldValue}, imported value={newValue}");
                    // Strings are set as given, untrimmed, whenever they differ, so a blank cell
                    // replaces the stored text with the blank value.
                    if (type == typeof(string))
                    {
                        // string
                        if (newValue != (string)oldValue)
                        {
                            SetValue(baseEntity, propertyInfo, type, newValue);
                            importEntity = true;
                            sb.Append($", replaced with newValue={newValue}");
                        }
                    }
                    else if (type == typeof(bool))
                    {
                        // boolean
                        if (!string.IsNullOrWhiteSpace(newValue))
                        {
                            // "1" and "0" are turned into bool words first. bool.TryParse then
                            // accepts "true" or "false" in any case, and a blank value leaves the
                            // property alone.
                            if (newValue == "1")
                            {
                                newValue = "True";
                                sb.Append($", imported (updated) value={newValue}");
                            }
                            else if (newValue == "0")
                            {
                                newValue = "False";
                                sb.Append($", imported (updated) value={newValue}");
                            }
                            var boolValue = false;
                            if (!bool.TryParse(newValue, out boolValue))
                            {
                                throw new Exception($"The value '{newValue}' is not boolean");
                            }
                            if (boolValue != (bool)oldValue)
                            {
                                SetValue(baseEntity, propertyInfo, type, boolValue);
                                importEntity = true;
                                sb.Append($", replaced with newValue={newValue}");
                            }
                        }
                    }
                    else if (type == typeof(int))
                    {
                        if (!string.IsNullOrWhiteSpace(newValue))
                        {
                            // number
                            var integerValue = 0;
                            // Uses plain int parsing with the current culture. A blank value
                            // leaves the property unchanged, while anything unparsable aborts the
                            // whole update.
                            if (!int.TryParse(newValue, out integerValue))
                            {
                                throw new Exception($"The value '{newValue}' is not integer");
                            }
                            if (integerValue != (int)oldValue)
                            {
                                SetValue(baseEntity, propertyInfo, type, integerValue);
                                importEntity = true;
                                sb.Append($", replaced with newValue={newValue}");
                            }
                        }
                    }
                    else if (type == typeof(int?))
                    {
                        int? integerValue = null;
                        var validate = false;
                        // For nullable types, a blank value or the literal "null" sets the
                        // property to null, so an empty cell clears an int? value.
                        if (!string.IsNullOrWhiteSpace(newValue) && !newValue.Equals("null"))
                        {
                            // number
                            var integerValueTmp = 0;
                            if (!int.TryParse(newValue, out integerValueTmp))
                            {
                                throw new Exception($"The value '{newValue}' is not integer");
                            }
                            integerValue = integerValueTmp;
                            validate = true;
                        }
                        else
                        {
                            validate = true;
                            newValue = "null";
                        }

                        if (validate && integerValue != (int?)oldValue)
                        {
                            SetValue(baseEntity, propertyInfo, type, integerValue);
                            importEntity = true;
                            sb.Append($", replaced with newValue='{newValue}'");
                        }
                    }
                    else if (type == typeof(decimal))
                    {
                        if (!string.IsNullOrWhiteSpace(newValue))
                        {
                            // number
                            if (importTemplate.DecimalDelimiter == DecimalDelimiter.Comma)
                            {
                                // With comma as the decimal separator, spaces and dots count as
                                // thousands separators and are removed, so "1.234,50" becomes
                                // "1234.50". In this mode "12.5" becomes "125".
                                newValue = newValue.Replace(" ", "").Replace(".", "").Replace(",", ".");
                                sb.Append($", imported (updated) value={newValue}");
                            }
                            var decimalValue = default(decimal);
                            // NumberStyles.Any with the invariant culture also accepts a sign,
                            // whitespace and comma thousands separators, so in dot mode "1,234.50"
                            // parses as 1234.50.
                            if (!decimal.TryParse(newValue, NumberStyles.Any, CultureInfo.InvariantCulture, out decimalValue))
                            {
                                throw new Exception($"The value '{newValue}' is not decimal");
                            }
                            if (decimalValue != (decimal)oldValue)
                            {
                                SetValue(baseEntity, propertyInfo, type, decimalValue);
                                importEntity = true;
                                sb.Append($", replaced with newValue={newValue}");
                            }
                        }
                    }
                    else if (type == typeof(decimal?))
                    {
                        decimal? decimalValue = null;
                        var validate = false;
                        if (!string.IsNullOrWhiteSpace(newValue) && !newValue.Equals("null"))
                        {
                            // number
                            if (importTemplate.DecimalDelimiter == DecimalDelimiter.Comma)
                            {
                                newValue = newValue.Replace(" ", "").Replace(".", "").Replace(",", ".");
                                sb.Append($", imported (updated) value={newValue}");
                            }
                            var decimalValueTmp = default(decimal);
                            if (!decimal.TryParse(newValue, NumberStyles.Any, CultureInfo.InvariantCulture, out decimalValueTmp))
                            {
                                throw new Exception($"The value '{newValue}' is not decimal");
                            }
                            decimalValue = decimalValueTmp;
                            validate = true;
                        }
                        else
                        {
                            validate = true;
                            newValue = "null";
                        }

                        if (validate && decimalValue != (decimal?)oldValue)
                        {
                            SetValue(baseEntity, propertyInfo, type, decimalValue);
                            importEntity = true;
                            sb.Append($", replaced with newValue={newValue}");
                        }
                    }
                    else if (type == typeof(DateTime))
                    {
                        if (!string.IsNullOrWhiteSpace(newValue))
                        {
                            // datetime
                            var dateFormat = importTemplate.DateTimeFormat;
                            if (string.IsNullOrWhiteSpace(dateFormat))
                            {
                                // The default format reads year, then day, then month, followed by
                                // a 12-hour time and an AM/PM designator; the template's
                                // DateTimeFormat overrides it.
                                dateFormat = "yyyy-dd-MM hh:mm tt";
                            }
                            var tmpDate = DateTime.UtcNow;
                            // Parsing is exact, so the text must match the whole format. With
                            // DateTimeStyles.None the result has Kind Unspecified, and no UTC
                            // conversion takes place.
                            if (!DateTime.TryParseExact(newValue, dateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out tmpDate))
                            {
                                throw new Exception($"The value '{newValue}' is not datetime ('{dateFormat}')");
                            }
                            if (tmpDate != (DateTime)oldValue)
                            {
                                SetValue(baseEntity, propertyInfo, type, tmpDate);
                                importEntity = true;
                                sb.Append($", replaced with newValue={newValue}");
                            }
                        }
                    }
                    else if (type == typeof(DateTime?))
                    {
                        DateTime? dateTime = null;
                        var validate = false;
                        if (!string.IsNullOrWhiteSpace(newValue) && !newValue.Equals("null"))
                        {
                            // datetime
                            var dateFormat = importTemplate.DateTimeFormat;
                            if (string.IsNullOrWhiteSpace(dateFormat))
                            {
                                dateFormat = "yyyy-dd-MM hh:mm tt";
                            }
                            var tmpDate = DateTime.UtcNow;
                            if (!DateTime.TryParseExact(newValue, dateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out tmpDate))
                            {
                                throw new Exception($"The value '{newValue}' is not datetime ('{dateFormat}')");
                            }
                            dateTime = tmpDate;
                            validate = true;
                        }
                        else
                        {
                            validate = true;
                            newValue = "null";
                        }

                        if (validate && dateTime != (DateTime?)oldValue)
                        {
                            SetValue(baseEntity, propertyInfo, type, dateTime);
                            importEntity = true;
                            sb.Append($", replaced with newValue={newValue}");
                        }
                    }
                    
                    sb.AppendLine($"");

                }
                catch (Exception exc)
                {
                    // if property not found
                    if (showDebugInfo)
                    {
                        sb.AppendLine($"  Error (property={nv.DestinationId})");
                        sb.AppendLine($"   Exception={exc.Message}");
                        if(exc.InnerException != null)
                        {
                            // The debug log reports the innermost exception. Because exc is
                            // reassigned here, the returned message then carries that inner
                            // message as well; with debug off, it carries the outer one.
                            while (exc.InnerException != null)
                            {
                                exc = exc.InnerException;
                            }
                            sb.AppendLine($"   InnerException={exc.Message}");
                        }
                        await LogMessageAsync(sb.ToString());
                    }
                    // The failing column ends the loop, so later columns aren't applied.
                    errorMessage = "Can't update property=" + nv.DestinationId + "-" + exc.Message;
                    return (false, errorMessage);
                }
            }

            if (showDebugInfo) { await LogMessageAsync(sb.ToString()); }
            // The debug text holds one line per handled column and is logged even when nothing
            // changed.
            return (importEntity, errorMessage);
        }

        #endregion

        /// <summary>
        /// Drops every cache and the deleted-discount list, so the next run reads attributes,
        /// discounts and picture hashes afresh. It is virtual so derived importers can clear their
        /// own state as well.
        /// </summary>
        public virtual void ClearVariables()
        {
            specificationAttributes = null;
            specificationAttributeOptions = new Dictionary<int, IList<SpecificationAttributeOption>>();
            productAttributes = null;
            allPictureHashs = new Dictionary<int, string>();
            deletedDiscounts = new List<int>();
            allDiscounts = null;
        }
    }
}
