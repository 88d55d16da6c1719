/*
 * Builds the admin view models for import templates, their column mappings and import reports,
 * filling grids and drop-down lists with localized text. The public Prepare methods each take a
 * search or edit model, query the import service, and map entities to models.
 * PrepareImportTemplateModelAsync serves both the template grid (light mode) and the edit form
 * (full mode). Column destinations are stored as plain strings:
 * PrepareAvailableColumnDestinationsAsync produces the value and label pairs an editor picks from,
 * and GetColumnDestinationNameAsync turns a stored value back into the same label for the column
 * grid. GetResourcePrefix and GetKeyNameAsync are shared by both paths, so labels stay consistent
 * for each entity type.
 */
using MelveVo.Plugin.Feed.ImportManager.Core;
using MelveVo.Plugin.Feed.ImportManager.Domain;
using MelveVo.Plugin.Feed.ImportManager.Extentions;
using MelveVo.Plugin.Feed.ImportManager.Models;
using MelveVo.Plugin.Feed.ImportManager.Services;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Infrastructure;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Mvc.Routing;
using Nop.Core;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Customers;
using Nop.Core.Infrastructure;
using Nop.Services;
using Nop.Services.Catalog;
using Nop.Services.Customers;
using Nop.Services.Helpers;
using Nop.Services.Localization;
using Nop.Services.Stores;
using Nop.Web.Areas.Admin.Factories;
using Nop.Web.Areas.Admin.Infrastructure.Mapper.Extensions;
using Nop.Web.Areas.Admin.Models.Catalog;
using Nop.Web.Framework.Models.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MelveVo.Plugin.Feed.ImportManager.Factories
{
    /// <summary>
    /// Each public method rejects a null model, then fills it. The fields hold only services, so
    /// calls share no per-request data through this object beyond what those services keep.
    /// </summary>
    public class ImportManagerFactory : IImportManagerFactory
    {
        private readonly IActionContextAccessor _actionContextAccessor;
        private readonly IUrlHelperFactory _urlHelperFactory;
        private readonly IBaseAdminModelFactory _baseAdminModelFactory;
        private readonly IImportManagerService _importManagerService;
        private readonly ICustomerService _customerService;
        private readonly IProductAttributeService _productAttributeService;
        private readonly IStoreService _storeService;
        private readonly ILocalizationService _localizationService;
        private readonly ISpecificationAttributeService _specificationAttributeService;
        private readonly IDateTimeHelper _dateTimeHelper;
        /// <summary>
        /// Resolved from the engine's service container in the constructor rather than passed in.
        /// It unpacks the FTP and schedule settings that a template stores as XML strings.
        /// </summary>
        private readonly IImportManagerAttributeParser _importManagerAttributeParser;
        /// <summary>
        /// Also resolved from the engine container. It is only asked whether a given template is
        /// importing right now, which switches a grid row between a running notice and a start
        /// button.
        /// </summary>
        private readonly IImportManagerThread _importManagerThread;
        private readonly IStoreContext _storeContext;
        private readonly IWorkContext _workContext;
        /// <summary>
        /// All twelve parameters are stored as given; the two remaining services are resolved from
        /// EngineContext at the end of the constructor.
        /// </summary>
        public ImportManagerFactory(IActionContextAccessor actionContextAccessor, IUrlHelperFactory urlHelperFactory, IBaseAdminModelFactory baseAdminModelFactory, IImportManagerService importManagerService, ICustomerService customerService, IProductAttributeService productAttributeService, IStoreService storeService, ILocalizationService localizationService, ISpecificationAttributeService specificationAttributeService, IDateTimeHelper dateTimeHelper, IStoreContext storeContext, IWorkContext workContext)
        {
            _actionContextAccessor = actionContextAccessor;
            _urlHelperFactory = urlHelperFactory;
            _baseAdminModelFactory = baseAdminModelFactory;
            _importManagerService = importManagerService;
            _customerService = customerService;
            _productAttributeService = productAttributeService;
            _storeService = storeService;
            _localizationService = localizationService;
            _specificationAttributeService = specificationAttributeService;
            _dateTimeHelper = dateTimeHelper;
            _storeContext = storeContext;
            _workContext = workContext;
            // EngineContext.Current must already be initialized when this factory is constructed,
            // because both lookups run here rather than on first use.
            _importManagerAttributeParser = EngineContext.Current.Resolve<IImportManagerAttributeParser>();
            _importManagerThread = EngineContext.Current.Resolve<IImportManagerThread>();
        }

        /// <summary>
        /// Ties the nested column grid on the edit page to one template through its Id and applies
        /// the default grid page size. It is reached only from the full-form branch when a template
        /// exists, yet it still rejects nulls itself.
        /// </summary>
        private void PrepareTemplateSearchModel(ImportTemplateSearchModel searchModel, ImportTemplate importTemplate)
        {
            if (searchModel == null)
                throw new ArgumentNullException("searchModel");

            if (importTemplate == null)
                throw new ArgumentNullException("importTemplate");

            searchModel.ImportTemplateId = importTemplate.Id;
            searchModel.SetGridPageSize();
        }

        /// <summary>
        /// Turns a stored column destination string into the label shown in the column grid. Checks
        /// run in a fixed order: blank, then exact special names, then the numbered prefixes
        /// SpecificationAttribute, ProductAttribute, Store and Acl, and finally resource lookups
        /// for plain property names. The order matters because the prefix tests use StartsWith, so
        /// any value that begins with one of those words is settled in its branch and never reaches
        /// the resource fallbacks further down.
        /// </summary>
        private async Task<string> GetColumnDestinationNameAsync(ImportTemplate importTemplate, string resourcePrefix, string columnDestination)
        {
            // Null, empty or whitespace gets the label of the None enum member, the same text the
            // destination list offers first under the value "None".
            if (string.IsNullOrWhiteSpace(columnDestination))
            {
                return await _localizationService.GetLocalizedEnumAsync(DefaultColumnDestination.None);
            }

            // Key has no fixed label; its text depends on the template's entity type, so it is
            // delegated to GetKeyNameAsync, which reads importTemplate and therefore needs it
            // non-null here.
            if (columnDestination.Equals("Key"))
            {
                return await GetKeyNameAsync(importTemplate);
            }

            // These exact names are the same Value strings that AddPictureColumnDestinationsAsync
            // and PrepareAvailableColumnDestinationsAsync emit, so a saved choice renders with the
            // label it had in the drop-down. string.Equals is ordinal and case-sensitive, so
            // "picture" in lower case would fall through to the resource lookups below.
            if (columnDestination.Equals("Picture"))
            {
                return await _localizationService.GetLocalizedEnumAsync(DefaultColumnDestination.Picture);
            }
            if (columnDestination.Equals("PictureAltAttribute"))
            {
                return await _localizationService.GetLocalizedEnumAsync(DefaultColumnDestination.PictureAltAttribute);
            }
            if (columnDestination.Equals("PictureTitleAttribute"))
            {
                return await _localizationService.GetLocalizedEnumAsync(DefaultColumnDestination.PictureTitleAttribute);
            }
            // The two default-specification flags, like the download destinations and TaxCategory
            // further down, are offered only in the Product-only block at the end of
            // PrepareAvailableColumnDestinationsAsync.
            if (columnDestination.Equals("DefaultValueSpecificationAttributeAllowFiltering"))
            {
                return await _localizationService.GetLocalizedEnumAsync(DefaultColumnDestination.DefaultValueSpecificationAttributeAllowFiltering);
            }
            if (columnDestination.Equals("DefaultValueSpecificationAttributeShowOnProductPage"))
            {
                return await _localizationService.GetLocalizedEnumAsync(DefaultColumnDestination.DefaultValueSpecificationAttributeShowOnProductPage);
            }
            if (columnDestination.Equals("PictureDisplayOrder"))
            {
                return await _localizationService.GetLocalizedEnumAsync(DefaultColumnDestination.PictureDisplayOrder);
            }
            // Offered for product attribute values; the reflection pass excludes a property with
            // this name, so the entry appears once.
            if (columnDestination.Equals("ImageSquaresPicture"))
            {
                return await _localizationService.GetLocalizedEnumAsync(DefaultColumnDestination.ImageSquaresPicture);
            }

            if (columnDestination.Equals("ParentGroupedProduct"))
            {
                return await _localizationService.GetLocalizedEnumAsync(DefaultColumnDestination.ParentGroupedProduct);
            }
            if (columnDestination.Equals("Category"))
            {
                return await _localizationService.GetLocalizedEnumAsync(DefaultColumnDestination.Category);
            }
            // Both the offered value "CustomerRole" and the property name "CustomerRoleId" resolve
            // to the same customer-role label.
            if (columnDestination.Equals("CustomerRole") || columnDestination.Equals("CustomerRoleId"))
            {
                return await _localizationService.GetLocalizedEnumAsync(DefaultColumnDestination.CustomerRole);
            }
            if (columnDestination.Equals("Manufacturer"))
            {
                return await _localizationService.GetLocalizedEnumAsync(DefaultColumnDestination.Manufacturer);
            }
            if (columnDestination.Equals("Vendor"))
            {
                return await _localizationService.GetLocalizedEnumAsync(DefaultColumnDestination.Vendor);
            }
            if (columnDestination.Equals("Discount"))
            {
                return await _localizationService.GetLocalizedEnumAsync(DefaultColumnDestination.Discount);
            }
            if (columnDestination.Equals("Language"))
            {
                return await _localizationService.GetLocalizedEnumAsync(DefaultColumnDestination.Language);
            }
            if (columnDestination.Equals("SeName"))
            {
                return await _localizationService.GetLocalizedEnumAsync(DefaultColumnDestination.SeName);
            }
            // Download, SampleDownload and the two URL variants are listed only for Product
            // templates, where they follow the specification attribute entries.
            if (columnDestination.Equals("Download"))
            {
                return await _localizationService.GetLocalizedEnumAsync(DefaultColumnDestination.Download);
            }
            if (columnDestination.Equals("SampleDownload"))
            {
                return await _localizationService.GetLocalizedEnumAsync(DefaultColumnDestination.SampleDownload);
            }
            if (columnDestination.Equals("DownloadURL"))
            {
                return await _localizationService.GetLocalizedEnumAsync(DefaultColumnDestination.DownloadURL);
            }
            if (columnDestination.Equals("SampleDownloadURL"))
            {
                return await _localizationService.GetLocalizedEnumAsync(DefaultColumnDestination.SampleDownloadURL);
            }
            if (columnDestination.Equals("ParentCategory"))
            {
                return await _localizationService.GetLocalizedEnumAsync(DefaultColumnDestination.ParentCategory);
            }
            if (columnDestination.Equals("TaxCategory"))
            {
                return await _localizationService.GetLocalizedEnumAsync(DefaultColumnDestination.TaxCategory);
            }

            // Numbered destinations carry an entity id after the prefix:
            // "SpecificationAttribute12" yields the substring "12", id 12, and the label is the
            // SpecificationAttributePrefix format filled with that attribute's name. If the tail
            // does not parse as an int, or no attribute has that id, the raw string is returned
            // unchanged.
            if (columnDestination.StartsWith("SpecificationAttribute"))
            {
                int id = 0;
                if (int.TryParse(columnDestination.Substring("SpecificationAttribute".Length), out id))
                {
                    SpecificationAttribute sa = await _specificationAttributeService.GetSpecificationAttributeByIdAsync(id);
                    if (sa != null)
                    {
                        return string.Format(await _localizationService.GetResourceAsync("Admin.MelveVo.Plugin.Feed.ImportManager.SpecificationAttributePrefix"), sa.Name);
                    }
                }
                return columnDestination;
            }
            // Same pattern for product attribute ids, as offered for attribute combinations:
            // "ProductAttribute5" looks up attribute 5 and formats its name with the
            // ProductAttributePrefix resource.
            if (columnDestination.StartsWith("ProductAttribute"))
            {
                int id = 0;
                if (int.TryParse(columnDestination.Substring("ProductAttribute".Length), out id))
                {
                    ProductAttribute pa = await _productAttributeService.GetProductAttributeByIdAsync(id);
                    if (pa != null)
                    {
                        return string.Format(await _localizationService.GetResourceAsync("Admin.MelveVo.Plugin.Feed.ImportManager.ProductAttributePrefix"), pa.Name);
                    }
                }
                return columnDestination;
            }
            // Store mapping columns carry a store id, as built by the StoreMapping cases of the
            // destination list; "Store1" shows the StorePrefix format with store 1's name.
            if (columnDestination.StartsWith("Store"))
            {
                int id = 0;
                if (int.TryParse(columnDestination.Substring("Store".Length), out id))
                {
                    Nop.Core.Domain.Stores.Store store = await _storeService.GetStoreByIdAsync(id);
                    if (store != null)
                    {
                        return string.Format(await _localizationService.GetResourceAsync("Admin.MelveVo.Plugin.Feed.ImportManager.StorePrefix"), store.Name);
                    }
                }
                return columnDestination;
            }
            // Acl columns carry a customer role id, matching the AclMapping cases of the
            // destination list; the label combines the AclPrefix resource with the role name.
            if (columnDestination.StartsWith("Acl"))
            {
                int id = 0;
                if (int.TryParse(columnDestination.Substring("Acl".Length), out id))
                {
                    CustomerRole customerRole = await _customerService.GetCustomerRoleByIdAsync(id);
                    if (customerRole != null)
                    {
                        return string.Format(await _localizationService.GetResourceAsync("Admin.MelveVo.Plugin.Feed.ImportManager.AclPrefix"), customerRole.Name);
                    }
                }
                return columnDestination;
            }

            // Anything left is treated as a property name of the mapped entity. The working
            // language is read once and passed explicitly; the extra arguments false, "" and true
            // turn off logging of missing keys and make a missing key come back empty, which the
            // IsNullOrWhiteSpace checks below depend on.
            Nop.Core.Domain.Localization.Language workingLanguage = await _workContext.GetWorkingLanguageAsync();
            string resource;
            // An empty prefix, as for ProductPicture templates, skips the admin field resources
            // and goes straight to the enum resources.
            if (!string.IsNullOrWhiteSpace(resourcePrefix))
            {
                resource = await _localizationService.GetResourceAsync(resourcePrefix + columnDestination, workingLanguage.Id, false, "", true);
                // Retries without a trailing Id: with the Product prefix, "VendorId" first tries
                // "Admin.Catalog.Products.Fields.VendorId", then
                // "Admin.Catalog.Products.Fields.Vendor". The retry runs only if the first lookup
                // came back blank.
                if (string.IsNullOrWhiteSpace(resource) && columnDestination.EndsWith("Id"))
                {
                    resource = await _localizationService.GetResourceAsync(resourcePrefix + columnDestination.Substring(0, columnDestination.Length - 2), workingLanguage.Id, false, "", true);
                }
                // Likewise strips a trailing Utc, so "AvailableStartDateTimeUtc" falls back to the
                // key ending in "AvailableStartDateTime". Only names ending in Utc take this step.
                if (string.IsNullOrWhiteSpace(resource) && columnDestination.EndsWith("Utc"))
                {
                    resource = await _localizationService.GetResourceAsync(resourcePrefix + columnDestination.Substring(0, columnDestination.Length - 3), workingLanguage.Id, false, "", true);
                }
                if (!string.IsNullOrWhiteSpace(resource))
                {
                    return resource;
                }
            }

            // Next tries the text of a DefaultColumnDestination member with the same name, using
            // the "enums." plus full enum type name key pattern that GetLocalizedEnumAsync reads.
            resource = await _localizationService.GetResourceAsync("enums.MelveVo.Plugin.Feed.ImportManager.Domain.DefaultColumnDestination." + columnDestination, workingLanguage.Id, false, "", true);
            if (!string.IsNullOrWhiteSpace(resource))
            {
                return resource;
            }

            // Then the ProductPictureColumnDestination enum; picture columns store that enum's
            // member names, so this is where they get their labels.
            resource = await _localizationService.GetResourceAsync("enums.MelveVo.Plugin.Feed.ImportManager.Domain.ProductPictureColumnDestination." + columnDestination, workingLanguage.Id, false, "", true);
            if (!string.IsNullOrWhiteSpace(resource))
            {
                return resource;
            }

            // No resource matched, so the property name itself is shown and an untranslated field
            // is still recognizable.
            return columnDestination;
        }

        /// <summary>
        /// Picks the label of the Key destination from the entity family the template's rows are
        /// matched on. Product-based types, including pictures, tier prices, mappings, tags, store
        /// and ACL mappings, related and cross-sell products, use ProductKey; category,
        /// manufacturer, specification and product attribute families use their own keys. Any
        /// entity type not listed returns an empty string, which gives a blank label.
        /// </summary>
        private async Task<string> GetKeyNameAsync(ImportTemplate importTemplate)
        {
            string result = "";
            switch (importTemplate.EntityType)
            {
                case EntityType.Product:
                case EntityType.ProductPicture:
                case EntityType.TierPrice:
                case EntityType.ProductCategory:
                case EntityType.ProductManufacturer:
                case EntityType.LocalizedProduct:
                case EntityType.ProductSpecification:
                case EntityType.ProductAttributeValue:
                case EntityType.ProductAttributeCombination:
                case EntityType.ProductAttributeMapping:
                case EntityType.LocalizedProductAttributeValue:
                case EntityType.LocalizedProductAttributeMapping:
                case EntityType.ProductTag:
                case EntityType.StoreMappingProduct:
                case EntityType.AclMappingProduct:
                case EntityType.RelatedProduct:
                case EntityType.CrossSellProduct:
                    result = await _localizationService.GetResourceAsync("Admin.MelveVo.Plugin.Feed.ImportManager.Domain.ProductKey");
                    break;
                case EntityType.Category:
                case EntityType.LocalizedCategory:
                case EntityType.StoreMappingCategory:
                case EntityType.AclMappingCategory:
                    result = await _localizationService.GetResourceAsync("Admin.MelveVo.Plugin.Feed.ImportManager.Domain.CategoryKey");
                    break;
                case EntityType.Manufacturer:
                case EntityType.LocalizedManufacturer:
                case EntityType.StoreMappingManufacturer:
                case EntityType.AclMappingManufacturer:
                    result = await _localizationService.GetResourceAsync("Admin.MelveVo.Plugin.Feed.ImportManager.Domain.ManufacturerKey");
                    break;
                case EntityType.SpecificationAttribute:
                case EntityType.SpecificationAttributeOption:
                case EntityType.LocalizedSpecificationAttribute:
                case EntityType.LocalizedSpecificationAttributeOption:
                    result = await _localizationService.GetResourceAsync("Admin.MelveVo.Plugin.Feed.ImportManager.Domain.SpecificationKey");
                    break;
                case EntityType.ProductAttribute:
                case EntityType.LocalizedProductAttribute:
                    result = await _localizationService.GetResourceAsync("Admin.MelveVo.Plugin.Feed.ImportManager.Domain.ProductAttributeKey");
                    break;
            }
            return result;
        }

        /// <summary>
        /// Appends the three picture destinations and, with addDisplayOrder, the display-order one,
        /// in this order. Product, ProductAttributeCombination and ProductAttributeValue pass true;
        /// Category and Manufacturer take the default and get no display order. The Value strings
        /// must stay in step with the exact-match checks in GetColumnDestinationNameAsync.
        /// </summary>
        private async Task AddPictureColumnDestinationsAsync(ImportTemplateModel model, bool addDisplayOrder = false)
        {
            model.AvailableColumnDestinations.Add(new SelectListItem
            {
                Text = await _localizationService.GetLocalizedEnumAsync(DefaultColumnDestination.Picture),
                Value = "Picture"
            });
            model.AvailableColumnDestinations.Add(new SelectListItem
            {
                Text = await _localizationService.GetLocalizedEnumAsync(DefaultColumnDestination.PictureAltAttribute),
                Value = "PictureAltAttribute"
            });
            model.AvailableColumnDestinations.Add(new SelectListItem
            {
                Text = await _localizationService.GetLocalizedEnumAsync(DefaultColumnDestination.PictureTitleAttribute),
                Value = "PictureTitleAttribute"
            });

            if (addDisplayOrder)
            {
                model.AvailableColumnDestinations.Add(new SelectListItem
                {
                    Text = await _localizationService.GetLocalizedEnumAsync(DefaultColumnDestination.PictureDisplayOrder),
                    Value = "PictureDisplayOrder"
                });
            }
        }

        /// <summary>
        /// Builds the drop-down of destinations a file column can map to. The list starts with None
        /// and Key, then gets fixed extras per entity type, then, when the switch picked a CLR
        /// type, one entry per suitable property of that type sorted by label, and last the dynamic
        /// attribute entries for products and attribute combinations. Entries are appended to
        /// whatever model.AvailableColumnDestinations already holds, so a second call on the same
        /// model adds them again.
        /// </summary>
        private async Task PrepareAvailableColumnDestinationsAsync(ImportTemplateModel model, ImportTemplate importTemplate)
        {
            // Stays null for entity types whose destinations are all listed explicitly, which ends
            // the method right after the switch.
            Type type = null;
            model.AvailableColumnDestinations.Add(new SelectListItem
            {
                Text = await _localizationService.GetLocalizedEnumAsync(DefaultColumnDestination.None),
                Value = "None"
            });
            model.AvailableColumnDestinations.Add(new SelectListItem
            {
                Text = await GetKeyNameAsync(importTemplate),
                Value = "Key"
            });
            // Computed once and passed to every label lookup in the reflection pass below.
            var prefix = GetResourcePrefix(importTemplate);
            switch (importTemplate.EntityType)
            {
                // Products get the picture destinations with display order, then category,
                // manufacturer, vendor, SEO name, parent grouped product and discount, all ahead
                // of the reflected properties.
                case EntityType.Product:
                    type = typeof(Product);
                    await AddPictureColumnDestinationsAsync(model, true);
                    model.AvailableColumnDestinations.Add(new SelectListItem
                    {
                        Text = await _localizationService.GetLocalizedEnumAsync(DefaultColumnDestination.Category),
                        Value = "Category"
                    });
                    model.AvailableColumnDestinations.Add(new SelectListItem
                    {
                        Text = await _localizationService.GetLocalizedEnumAsync(DefaultColumnDestination.Manufacturer),
                        Value = "Manufacturer"
                    });
                    model.AvailableColumnDestinations.Add(new SelectListItem
                    {
                        Text = await _localizationService.GetLocalizedEnumAsync(DefaultColumnDestination.Vendor),
                        Value = "Vendor"
                    });
                    model.AvailableColumnDestinations.Add(new SelectListItem
                    {
                        Text = await _localizationService.GetLocalizedEnumAsync(DefaultColumnDestination.SeName),
                        Value = "SeName"
                    });
                    model.AvailableColumnDestinations.Add(new SelectListItem
                    {
                        Text = await _localizationService.GetLocalizedEnumAsync(DefaultColumnDestination.ParentGroupedProduct),
                        Value = "ParentGroupedProduct"
                    });
                    model.AvailableColumnDestinations.Add(new SelectListItem
                    {
                        Text = await _localizationService.GetLocalizedEnumAsync(DefaultColumnDestination.Discount),
                        Value = "Discount"
                    });
                    break;
                // Categories and manufacturers get the picture destinations without display order
                // plus SEO name and discount; only categories add a parent category destination.
                case EntityType.Category:
                    type = typeof(Category);
                    await AddPictureColumnDestinationsAsync(model);
                    model.AvailableColumnDestinations.Add(new SelectListItem
                    {
                        Text = await _localizationService.GetLocalizedEnumAsync(DefaultColumnDestination.SeName),
                        Value = "SeName"
                    });
                    model.AvailableColumnDestinations.Add(new SelectListItem
                    {
                        Text = await _localizationService.GetLocalizedEnumAsync(DefaultColumnDestination.ParentCategory),
                        Value = "ParentCategory"
                    });
                    model.AvailableColumnDestinations.Add(new SelectListItem
                    {
                        Text = await _localizationService.GetLocalizedEnumAsync(DefaultColumnDestination.Discount),
                        Value = "Discount"
                    });
                    break;
                case EntityType.Manufacturer:
                    type = typeof(Manufacturer);
                    await AddPictureColumnDestinationsAsync(model);
                    model.AvailableColumnDestinations.Add(new SelectListItem
                    {
                        Text = await _localizationService.GetLocalizedEnumAsync(DefaultColumnDestination.SeName),
                        Value = "SeName"
                    });
                    model.AvailableColumnDestinations.Add(new SelectListItem
                    {
                        Text = await _localizationService.GetLocalizedEnumAsync(DefaultColumnDestination.Discount),
                        Value = "Discount"
                    });
                    break;
                // Picture rows have no reflected type: every ProductPictureColumnDestination
                // member becomes an entry valued by its member name, and type stays null.
                case EntityType.ProductPicture:
                    foreach (ProductPictureColumnDestination value in Enum.GetValues(typeof(ProductPictureColumnDestination)))
                    {
                        model.AvailableColumnDestinations.Add(new SelectListItem
                        {
                            Text = await _localizationService.GetLocalizedEnumAsync(value),
                            Value = value.ToString()
                        });
                    }
                    break;
                // Tier prices add a customer role destination; the CustomerRoleId property itself
                // is removed in the reflection pass.
                case EntityType.TierPrice:
                    type = typeof(TierPrice);
                    model.AvailableColumnDestinations.Add(new SelectListItem
                    {
                        Text = await _localizationService.GetLocalizedEnumAsync(DefaultColumnDestination.CustomerRole),
                        Value = "CustomerRole"
                    });
                    break;
                // Tags get only None, Key and their reflected properties.
                case EntityType.ProductTag:
                    type = typeof(ProductTag);
                    break;
                case EntityType.ProductCategory:
                    type = typeof(ProductCategory);
                    model.AvailableColumnDestinations.Add(new SelectListItem
                    {
                        Text = await _localizationService.GetLocalizedEnumAsync(DefaultColumnDestination.Category),
                        Value = "Category"
                    });
                    break;
                case EntityType.ProductManufacturer:
                    type = typeof(ProductManufacturer);
                    model.AvailableColumnDestinations.Add(new SelectListItem
                    {
                        Text = await _localizationService.GetLocalizedEnumAsync(DefaultColumnDestination.Manufacturer),
                        Value = "Manufacturer"
                    });
                    break;
                case EntityType.ProductAttributeCombination:
                    type = typeof(ProductAttributeCombination);
                    await AddPictureColumnDestinationsAsync(model, true);
                    break;
                // Specification rows name the attribute and the option through dedicated
                // destinations, while SpecificationAttributeOptionId is dropped from the reflected
                // properties.
                case EntityType.ProductSpecification:
                    type = typeof(ProductSpecificationAttribute);
                    model.AvailableColumnDestinations.Add(new SelectListItem
                    {
                        Text = await _localizationService.GetLocalizedEnumAsync(DefaultColumnDestination.SpecificationAttribute),
                        Value = "SpecificationAttribute"
                    });
                    model.AvailableColumnDestinations.Add(new SelectListItem
                    {
                        Text = await _localizationService.GetLocalizedEnumAsync(DefaultColumnDestination.SpecificationAttributeOption),
                        Value = "SpecificationAttributeOption"
                    });
                    break;
                // Attribute values add the product attribute, the picture destinations with
                // display order and the image-squares picture; the reflection pass excludes
                // properties named ImageSquaresPicture and PictureId.
                case EntityType.ProductAttributeValue:
                    type = typeof(ProductAttributeValue);
                    model.AvailableColumnDestinations.Add(new SelectListItem
                    {
                        Text = await _localizationService.GetLocalizedEnumAsync(DefaultColumnDestination.ProductAttribute),
                        Value = "ProductAttribute"
                    });
                    await AddPictureColumnDestinationsAsync(model, true);
                    model.AvailableColumnDestinations.Add(new SelectListItem
                    {
                        Text = await _localizationService.GetLocalizedEnumAsync(DefaultColumnDestination.ImageSquaresPicture),
                        Value = "ImageSquaresPicture"
                    });
                    break;
                // Localized rows reflect over admin-area localized model types rather than
                // entities; their properties are filtered by the same rules.
                case EntityType.LocalizedProductAttributeValue:
                    type = typeof(ProductAttributeValueLocalizedModel);
                    model.AvailableColumnDestinations.Add(new SelectListItem
                    {
                        Text = await _localizationService.GetLocalizedEnumAsync(DefaultColumnDestination.ProductAttribute),
                        Value = "ProductAttribute"
                    });
                    model.AvailableColumnDestinations.Add(new SelectListItem
                    {
                        Text = await _localizationService.GetLocalizedEnumAsync(DefaultColumnDestination.ProductAttributeValue),
                        Value = "ProductAttributeValue"
                    });
                    break;
                case EntityType.LocalizedProductAttributeMapping:
                    type = typeof(ProductAttributeMappingLocalizedModel);
                    model.AvailableColumnDestinations.Add(new SelectListItem
                    {
                        Text = await _localizationService.GetLocalizedEnumAsync(DefaultColumnDestination.ProductAttribute),
                        Value = "ProductAttribute"
                    });
                    break;
                // Here type is assigned after the extra entry; the order does not affect the
                // result, because type is read only after the switch.
                case EntityType.ProductAttributeMapping:
                    model.AvailableColumnDestinations.Add(new SelectListItem
                    {
                        Text = await _localizationService.GetLocalizedEnumAsync(DefaultColumnDestination.ProductAttribute),
                        Value = "ProductAttribute"
                    });
                    type = typeof(ProductAttributeMapping);
                    break;
                case EntityType.LocalizedProduct:
                    type = typeof(ProductLocalizedModel);
                    break;
                case EntityType.LocalizedCategory:
                    type = typeof(CategoryLocalizedModel);
                    break;
                case EntityType.LocalizedManufacturer:
                    type = typeof(ManufacturerLocalizedModel);
                    break;
                case EntityType.SpecificationAttribute:
                    type = typeof(SpecificationAttribute);
                    break;
                case EntityType.ProductAttribute:
                    type = typeof(ProductAttribute);
                    break;
                case EntityType.LocalizedProductAttribute:
                    type = typeof(ProductAttributeLocalizedModel);
                    break;
                case EntityType.SpecificationAttributeOption:
                    type = typeof(SpecificationAttributeOption);
                    model.AvailableColumnDestinations.Add(new SelectListItem
                    {
                        Text = await _localizationService.GetLocalizedEnumAsync(DefaultColumnDestination.SpecificationAttribute),
                        Value = "SpecificationAttribute"
                    });
                    break;
                case EntityType.LocalizedSpecificationAttribute:
                    type = typeof(SpecificationAttributeLocalizedModel);
                    break;
                case EntityType.LocalizedSpecificationAttributeOption:
                    type = typeof(SpecificationAttributeOptionLocalizedModel);
                    model.AvailableColumnDestinations.Add(new SelectListItem
                    {
                        Text = await _localizationService.GetLocalizedEnumAsync(DefaultColumnDestination.SpecificationAttribute),
                        Value = "SpecificationAttribute"
                    });
                    model.AvailableColumnDestinations.Add(new SelectListItem
                    {
                        Text = await _localizationService.GetLocalizedEnumAsync(DefaultColumnDestination.SpecificationAttributeOption),
                        Value = "SpecificationAttributeOption"
                    });
                    break;
                // One entry per store, valued "Store" plus the store id: a store with id 2 gives
                // "Store2", which GetColumnDestinationNameAsync parses back into the same label.
                // type stays null, so no property entries follow.
                case EntityType.StoreMappingProduct:
                case EntityType.StoreMappingCategory:
                case EntityType.StoreMappingManufacturer:
                    foreach (Nop.Core.Domain.Stores.Store store in await _storeService.GetAllStoresAsync())
                    {
                        model.AvailableColumnDestinations.Add(new SelectListItem
                        {
                            Text = string.Format(await _localizationService.GetResourceAsync("Admin.MelveVo.Plugin.Feed.ImportManager.StorePrefix"), store.Name),
                            Value = "Store" + store.Id.ToString()
                        });
                    }
                    break;
                // One entry per customer role, valued "Acl" plus the role id. The true argument is
                // the showHidden flag of GetAllCustomerRolesAsync, so inactive roles are offered
                // too.
                case EntityType.AclMappingProduct:
                case EntityType.AclMappingCategory:
                case EntityType.AclMappingManufacturer:
                    foreach (CustomerRole customerRole in await _customerService.GetAllCustomerRolesAsync(true))
                    {
                        model.AvailableColumnDestinations.Add(new SelectListItem
                        {
                            Text = string.Format(await _localizationService.GetResourceAsync("Admin.MelveVo.Plugin.Feed.ImportManager.AclPrefix"), customerRole.Name),
                            Value = "Acl" + customerRole.Id.ToString()
                        });
                    }
                    break;
                // Related products map the second product's key and the display order; cross-sell
                // products map only the second product's key. type stays null in both cases.
                case EntityType.RelatedProduct:
                    model.AvailableColumnDestinations.Add(new SelectListItem
                    {
                        Text = await _localizationService.GetLocalizedEnumAsync(DefaultColumnDestination.RelatedProductKey),
                        Value = "RelatedProductKey"
                    });
                    model.AvailableColumnDestinations.Add(new SelectListItem
                    {
                        Text = await _localizationService.GetResourceAsync("Admin.Catalog.Products.RelatedProducts.Fields.DisplayOrder"),
                        Value = "DisplayOrder"
                    });
                    break;
                case EntityType.CrossSellProduct:
                    model.AvailableColumnDestinations.Add(new SelectListItem
                    {
                        Text = await _localizationService.GetLocalizedEnumAsync(DefaultColumnDestination.CrossSellProductKey),
                        Value = "CrossSellProductKey"
                    });
                    break;
            }

            // Entity types without a reflected CLR type stop here, so the Product-only and
            // combination-only additions below are never reached for them.
            if (type == null)
            {
                return;
            }

            // Reflected entries are collected separately so they can be sorted by their localized
            // label and then appended after the fixed entries.
            var availableColumnDestinations = new List<SelectListItem>();
            // Properties are first ordered by name; because LINQ's OrderBy is stable, two
            // properties that end up with the same label keep this name order in the later sort by
            // Text.
            foreach (var p in type.GetProperties().OrderBy(p => p.Name))
            {
                // Keeps a property only when its name is not one of the bookkeeping, key or
                // computed names listed and its type is int, int?, bool, string, decimal,
                // decimal?, DateTime or DateTime?. Enum-typed and collection properties fail the
                // type test. Ids such as CategoryId and ManufacturerId are left out, while the
                // switch offers Category and Manufacturer destinations.
                if (!p.Name.Equals("Id") && !p.Name.Equals("ProductId") && !p.Name.Equals("Deleted") &&
                    !p.Name.Equals("CreatedOnUtc") && !p.Name.Equals("UpdatedOnUtc") &&
                    !p.Name.Equals("SubjectToAcl") && !p.Name.Equals("LimitedToStores") &&
                    !p.Name.Equals("HasTierPrices") && !p.Name.Equals("HasDiscountsApplied") &&
                    !p.Name.Equals("ParentGroupedProductId") && !p.Name.Equals("ApprovedRatingSum") &&
                    !p.Name.Equals("ApprovedTotalReviews") && !p.Name.Equals("NotApprovedRatingSum") &&
                    !p.Name.Equals("NotApprovedTotalReviews") && !p.Name.Equals("CategoryId") &&
                    !p.Name.Equals("ManufacturerId") && !p.Name.Equals("CustomerRoleId") &&
                    !p.Name.Equals("SpecificationAttributeOptionId") && !p.Name.Equals("ProductAttributeMappingId") &&
                    !p.Name.Equals("ImageSquaresPicture") && !p.Name.Equals("PictureId") &&
                    !p.Name.Equals("ProductAttributeId") && !p.Name.Equals("AttributesXml") &&
                    !p.Name.Equals("EntityCacheKey") &&
                    ((p.PropertyType == typeof(int) || p.PropertyType == typeof(int?) ||
                     p.PropertyType == typeof(bool) || p.PropertyType == typeof(string) ||
                     p.PropertyType == typeof(decimal) || p.PropertyType == typeof(decimal?) || p.PropertyType == typeof(DateTime)) ||
                     p.PropertyType == typeof(DateTime?)))
                {
                    // The Value is the raw property name, which is what gets stored and later
                    // passed back through GetColumnDestinationNameAsync for display.
                    availableColumnDestinations.Add(new SelectListItem
                    {
                        Text = await GetColumnDestinationNameAsync(importTemplate, prefix, p.Name),
                        Value = p.Name
                    });
                }
            }

            foreach (var item in availableColumnDestinations.OrderBy(x => x.Text))
            {
                model.AvailableColumnDestinations.Add(item);
            }

            // Products also get one entry per specification attribute, valued
            // "SpecificationAttribute" plus its id, then the default-specification flags, the four
            // download destinations and the tax category, in that order. Page index 0 with size
            // int.MaxValue asks for all attributes in a single page.
            if (importTemplate.EntityType == EntityType.Product)
            {
                foreach (Nop.Core.Domain.Catalog.SpecificationAttribute sa in await _specificationAttributeService.GetSpecificationAttributesAsync(0, int.MaxValue))
                {
                    model.AvailableColumnDestinations.Add(new SelectListItem
                    {
                        Text = string.Format(await _localizationService.GetResourceAsync("Admin.MelveVo.Plugin.Feed.ImportManager.SpecificationAttributePrefix"), sa.Name),
                        Value = "SpecificationAttribute" + sa.Id.ToString()
                    });
                }
                model.AvailableColumnDestinations.Add(new SelectListItem
                {
                    Text = await _localizationService.GetLocalizedEnumAsync(DefaultColumnDestination.DefaultValueSpecificationAttributeAllowFiltering),
                    Value = "DefaultValueSpecificationAttributeAllowFiltering"
                });
                model.AvailableColumnDestinations.Add(new SelectListItem
                {
                    Text = await _localizationService.GetLocalizedEnumAsync(DefaultColumnDestination.DefaultValueSpecificationAttributeShowOnProductPage),
                    Value = "DefaultValueSpecificationAttributeShowOnProductPage"
                });
                model.AvailableColumnDestinations.Add(new SelectListItem
                {
                    Text = await _localizationService.GetLocalizedEnumAsync(DefaultColumnDestination.Download),
                    Value = "Download"
                });
                model.AvailableColumnDestinations.Add(new SelectListItem
                {
                    Text = await _localizationService.GetLocalizedEnumAsync(DefaultColumnDestination.SampleDownload),
                    Value = "SampleDownload"
                });
                model.AvailableColumnDestinations.Add(new SelectListItem
                {
                    Text = await _localizationService.GetLocalizedEnumAsync(DefaultColumnDestination.DownloadURL),
                    Value = "DownloadURL"
                });
                model.AvailableColumnDestinations.Add(new SelectListItem
                {
                    Text = await _localizationService.GetLocalizedEnumAsync(DefaultColumnDestination.SampleDownloadURL),
                    Value = "SampleDownloadURL"
                });
                model.AvailableColumnDestinations.Add(new SelectListItem
                {
                    Text = await _localizationService.GetLocalizedEnumAsync(DefaultColumnDestination.TaxCategory),
                    Value = "TaxCategory"
                });
            }

            // Attribute combinations get one entry per product attribute, valued
            // "ProductAttribute" plus its id, fetched the same single-page way.
            if (importTemplate.EntityType == EntityType.ProductAttributeCombination)
            {
                foreach (Nop.Core.Domain.Catalog.ProductAttribute pa in await _productAttributeService.GetAllProductAttributesAsync(0, int.MaxValue))
                {
                    model.AvailableColumnDestinations.Add(new SelectListItem
                    {
                        Text = string.Format(await _localizationService.GetResourceAsync("Admin.MelveVo.Plugin.Feed.ImportManager.ProductAttributePrefix"), pa.Name),
                        Value = "ProductAttribute" + pa.Id.ToString()
                    });
                }
            }
        }

        /// <summary>
        /// Maps the entity type to a key prefix of admin field resources, so appending a property
        /// name forms the key of that field's admin label when one exists; Product and
        /// LocalizedProduct share "Admin.Catalog.Products.Fields.". ProductPicture and any type not
        /// listed return an empty string, which GetColumnDestinationNameAsync treats as no prefix.
        /// </summary>
        private string GetResourcePrefix(ImportTemplate importTemplate)
        {
            var prefix = "";
            switch (importTemplate.EntityType)
            {
                case EntityType.Product:
                    prefix = "Admin.Catalog.Products.Fields.";
                    break;
                case EntityType.Category:
                    prefix = "Admin.Catalog.Categories.Fields.";
                    break;
                case EntityType.Manufacturer:
                    prefix = "Admin.Catalog.Manufacturers.Fields.";
                    break;
                case EntityType.ProductPicture:
                    prefix = "";
                    break;
                case EntityType.ProductTag:
                    prefix = "Admin.Catalog.ProductTags.Fields.";
                    break;
                case EntityType.TierPrice:
                    prefix = "Admin.Catalog.Products.TierPrices.Fields.";
                    break;
                case EntityType.ProductCategory:
                    prefix = "Admin.Catalog.Categories.Products.Fields.";
                    break;
                case EntityType.ProductManufacturer:
                    prefix = "Admin.Catalog.Manufacturers.Products.Fields.";
                    break;
                case EntityType.ProductAttributeCombination:
                    prefix = "Admin.Catalog.Products.ProductAttributes.AttributeCombinations.Fields.";
                    break;
                case EntityType.ProductSpecification:
                    prefix = "Admin.Catalog.Products.SpecificationAttributes.Fields.";
                    break;
                case EntityType.ProductAttributeValue:
                case EntityType.LocalizedProductAttributeValue:
                    prefix = "Admin.Catalog.Products.ProductAttributes.Attributes.Values.Fields.";
                    break;
                case EntityType.ProductAttributeMapping:
                case EntityType.LocalizedProductAttributeMapping:
                    prefix = "Admin.Catalog.Products.ProductAttributes.Attributes.Fields.";
                    break;
                case EntityType.LocalizedProduct:
                    prefix = "Admin.Catalog.Products.Fields.";
                    break;
                case EntityType.LocalizedCategory:
                    prefix = "Admin.Catalog.Categories.Fields.";
                    break;
                case EntityType.LocalizedManufacturer:
                    prefix = "Admin.Catalog.Manufacturers.Fields.";
                    break;
                case EntityType.ProductAttribute:
                case EntityType.LocalizedProductAttribute:
                    prefix = "Admin.Catalog.Attributes.ProductAttributes.Fields.";
                    break;
                case EntityType.SpecificationAttribute:
                case EntityType.LocalizedSpecificationAttribute:
                    prefix = "Admin.Catalog.Attributes.SpecificationAttributes.Fields.";
                    break;
                case EntityType.SpecificationAttributeOption:
                    prefix = "Admin.Catalog.Attributes.SpecificationAttributes.Options.Fields.";
                    break;
                case EntityType.LocalizedSpecificationAttributeOption:
                    prefix = "Admin.Catalog.Attributes.SpecificationAttributes.Options.Fields.";
                    break;
            }
            return prefix;
        }

        /// <summary>
        /// Fills the filter drop-downs of the template list. Each list starts with an All entry
        /// valued "0", followed by every enum member valued by its integer, so the posted id is 0
        /// when All is chosen.
        /// </summary>
        public virtual async Task<ImportTemplateSearchModel> PrepareImportTemplateSearchModelAsync(ImportTemplateSearchModel searchModel)
        {
            if (searchModel == null)
                throw new ArgumentNullException(nameof(searchModel));

            searchModel.SetGridPageSize();
            searchModel.AvailableEntityTypes.Add(new SelectListItem
            {
                Text = await _localizationService.GetResourceAsync("Admin.Common.All"),
                Value = "0"
            });
            // Members appear in declaration order, without sorting by their localized text.
            foreach (EntityType value in Enum.GetValues(typeof(EntityType)))
            {
                searchModel.AvailableEntityTypes.Add(new SelectListItem
                {
                    Text = await _localizationService.GetLocalizedEnumAsync(value),
                    Value = ((int)value).ToString()
                });
            }

            searchModel.AvailableImportFileTypes.Add(new SelectListItem
            {
                Text = await _localizationService.GetResourceAsync("Admin.Common.All"),
                Value = "0"
            });
            foreach (ImportFileType value in Enum.GetValues(typeof(ImportFileType)))
            {
                searchModel.AvailableImportFileTypes.Add(new SelectListItem
                {
                    Text = await _localizationService.GetLocalizedEnumAsync(value),
                    Value = ((int)value).ToString()
                });
            }
            return searchModel;
        }

        /// <summary>
        /// Loads one page of templates for the grid, filtered by the posted entity type and file
        /// type ids. searchModel.Page counts from 1 and is passed as a zero-based index, so page 1
        /// becomes index 0.
        /// </summary>
        public virtual async Task<ImportTemplateListModel> PrepareImportTemplateListModelAsync(ImportTemplateSearchModel searchModel)
        {
            if (searchModel == null)
                throw new ArgumentNullException(nameof(searchModel));

            var importTemplates = await _importManagerService.GetAllImportTemplatesAsync(searchModel.EntityTypeId, searchModel.ImportFileTypeId, searchModel.Page - 1, searchModel.PageSize, true);

            // Each row is mapped and then run through PrepareImportTemplateModelAsync with
            // excludeProperties true, so a row gets its running state, action HTML, report message
            // and localized type names but none of the edit form's drop-downs. The projection is
            // handed over as a factory that PrepareToGridAsync evaluates to fill the grid data.
            var model = await new ImportTemplateListModel().PrepareToGridAsync(searchModel, importTemplates, () =>
            {
                return importTemplates.SelectAwait(async x =>
                {
                    var model = x.ToModel<ImportTemplateModel>();
                    await PrepareImportTemplateModelAsync(model, x, true);
                    return model;
                });
            });

            return model;
        }

        /// <summary>
        /// Serves both the list rows and the edit or create form. The first block, run whenever a
        /// template is given, sets status fields; the second, skipped when excludeProperties is
        /// true, fills every select list and settings panel. With a null importTemplate the form
        /// gets empty FTP settings, no schedule selections, no column destinations, no backup files
        /// and no copy data.
        /// </summary>
        public virtual async Task<ImportTemplateModel> PrepareImportTemplateModelAsync(ImportTemplateModel model, ImportTemplate importTemplate, bool excludeProperties)
        {
            if (model == null)
            {
                throw new ArgumentNullException(nameof(model));
            }

            if (importTemplate != null)
            {
                // FullMessage is reset first, so a running template shows no message; only an idle
                // template is given report text below.
                model.IsRunning = _importManagerThread.IsRunning(importTemplate);
                model.FullMessage = "";
                if (model.IsRunning)
                {
                    model.GenerateHTML = "<div style=\"color:red;\">" + await _localizationService.GetResourceAsync("Admin.MelveVo.Plugin.Feed.ImportManager.ImportTemplate.Running") + "</div>";
                }
                else
                {
                    // The URL helper is built from the current action context, so this branch
                    // needs an active MVC request. The link targets the StartImport action of the
                    // current controller with the template id and isSingleThread set to false.
                    var helper = _urlHelperFactory.GetUrlHelper(_actionContextAccessor.ActionContext);
                    model.GenerateHTML = "<a class=\"btn bg-green\" href=\"" + helper.Action("StartImport", new { id = importTemplate.Id, isSingleThread = false }) + "\">" + await _localizationService.GetResourceAsync("Admin.MelveVo.Plugin.Feed.ImportManager.ImportTemplate.StartImport") + "</a>";
                    // Page index 0 with page size 1 fetches at most one report for this template;
                    // the three leading nulls pass no date range and no level.
                    ImportReport importReport = (await _importManagerService.GetAllImportReportsAsync(null, null, null, importTemplate.Id, 0, 1)).FirstOrDefault();
                    if (importReport != null)
                    {
                        model.FullMessage = importReport.FullMessage;
                    }
                }
                // These model properties hold display strings; the numeric ids used to mark
                // selections elsewhere come from the mapped model.
                model.ImportFileType = await _localizationService.GetLocalizedEnumAsync(importTemplate.ImportFileType);
                model.EntityType = await _localizationService.GetLocalizedEnumAsync(importTemplate.EntityType);
            }

            // Full-form branch: everything below builds the edit page and is skipped for grid
            // rows.
            if (!excludeProperties)
            {
                if (importTemplate != null)
                {
                    PrepareTemplateSearchModel(model.ImportTemplateSearchModel, importTemplate);
                }

                // These defaults stay empty without a template, so the FTP panel of a new template
                // renders blank.
                var protocol = string.Empty;
                var hostname = string.Empty;
                var port = string.Empty;
                var username = string.Empty;
                var password = string.Empty;
                var passivemode = false;
                if (importTemplate != null)
                {
                    _importManagerAttributeParser.GetFTPSettings(importTemplate.FTPSettingsXML, out protocol, out hostname, out port, out username, out password, out passivemode);
                }

                model.FTPSettings.Protocol = protocol;
                model.FTPSettings.HostName = hostname;
                model.FTPSettings.Port = port;
                model.FTPSettings.UserName = username;
                model.FTPSettings.Password = password;
                model.FTPSettings.PassiveMode = passivemode;
                // Exactly three protocols are offered. Selected compares the stored protocol
                // string case-sensitively, so a value stored in another case selects none of them.
                model.FTPSettings.ProtocolValues.Add(new SelectListItem()
                {
                    Text = "FTP",
                    Value = "FTP",
                    Selected = "FTP" == model.FTPSettings.Protocol
                });
                model.FTPSettings.ProtocolValues.Add(new SelectListItem()
                {
                    Text = "FTPS",
                    Value = "FTPS",
                    Selected = "FTPS" == model.FTPSettings.Protocol
                });
                model.FTPSettings.ProtocolValues.Add(new SelectListItem()
                {
                    Text = "SFTP",
                    Value = "SFTP",
                    Selected = "SFTP" == model.FTPSettings.Protocol
                });
                // The parser replaces these empty lists through out parameters when a template
                // exists.
                var dayweeks = new List<string>();
                var times = new List<string>();
                if (importTemplate != null)
                {
                    _importManagerAttributeParser.GetSheduleSettings(importTemplate.SheduleSettingsXML, out dayweeks, out times);
                }

                // Only marks items: DayWeeks and Times must already hold their options, and a
                // stored value with no matching Value is ignored.
                foreach (SelectListItem dayweek in model.SheduleSettings.DayWeeks)
                {
                    if (dayweeks.Any(p => p == dayweek.Value))
                    {
                        dayweek.Selected = true;
                    }
                }
                foreach (SelectListItem time in model.SheduleSettings.Times)
                {
                    if (times.Any(p => p == time.Value))
                    {
                        time.Selected = true;
                    }
                }
                // Casting the stored id to the enum and calling ToSelectListAsync(true) lists
                // every member with the current one marked selected.
                model.AvailableEncodings = (await ((EncodingAdjustment)model.EncodingId).ToSelectListAsync(true)).ToList();
                model.AvailableImportActions = (await ((ImportAction)model.ImportActionId).ToSelectListAsync(true)).ToList();
                // Entity types are built in enum order and then re-sorted by localized text,
                // unlike the file types below, which keep enum order.
                foreach (EntityType value in Enum.GetValues(typeof(EntityType)))
                {
                    model.AvailableEntityTypes.Add(new SelectListItem
                    {
                        Text = await _localizationService.GetLocalizedEnumAsync(value),
                        Value = ((int)value).ToString(),
                        Selected = (int)value == model.EntityTypeId
                    });
                }
                model.AvailableEntityTypes = model.AvailableEntityTypes.OrderBy(t => t.Text).ToList();
                foreach (ImportFileType value in Enum.GetValues(typeof(ImportFileType)))
                {
                    model.AvailableImportFileTypes.Add(new SelectListItem
                    {
                        Text = await _localizationService.GetLocalizedEnumAsync(value),
                        Value = ((int)value).ToString(),
                        Selected = (int)value == model.ImportFileTypeId
                    });
                }
                // Gtin, Sku and ManufacturerPartNumber are offered only when IsProductTemplate
                // reports a product template; every other ProductKey member is always listed.
                foreach (ProductKey value in Enum.GetValues(typeof(ProductKey)))
                {
                    if ((value == ProductKey.Gtin || value == ProductKey.Sku || value == ProductKey.ManufacturerPartNumber) && !importTemplate.IsProductTemplate())
                    {
                        continue;
                    }

                    model.AvailableProductKeys.Add(new SelectListItem
                    {
                        Text = await _localizationService.GetLocalizedEnumAsync(value),
                        Value = ((int)value).ToString(),
                        Selected = (int)value == model.ProductKeyId
                    });
                }
                // Column destinations depend on the template's entity type, so a form without a
                // template gets none.
                if (importTemplate != null)
                {
                    await PrepareAvailableColumnDestinationsAsync(model, importTemplate);
                }

                // Warehouse, manufacturer and vendor lists come from the shared admin factory with
                // a special default first item; for warehouses that item uses the localized None
                // text.
                await _baseAdminModelFactory.PrepareWarehousesAsync(model.AvailableWarehouses, true, await _localizationService.GetResourceAsync("Admin.Catalog.Products.Fields.Warehouse.None"));
                await _baseAdminModelFactory.PrepareManufacturersAsync(model.AvailableManufacturers, true);
                await _baseAdminModelFactory.PrepareVendorsAsync(model.AvailableVendors, true);
                foreach (DecimalDelimiter value in Enum.GetValues(typeof(DecimalDelimiter)))
                {
                    model.AvailableDecimalDelimiters.Add(new SelectListItem
                    {
                        Text = await _localizationService.GetLocalizedEnumAsync(value),
                        Value = ((int)value).ToString(),
                        Selected = (int)value == model.DecimalDelimiterId
                    });
                }
                foreach (FileSource value in Enum.GetValues(typeof(FileSource)))
                {
                    model.AvailableFileSources.Add(new SelectListItem
                    {
                        Text = await _localizationService.GetLocalizedEnumAsync(value),
                        Value = ((int)value).ToString(),
                        Selected = (int)value == model.FileSourceId
                    });
                }
                // One RemoveOldValues flag drives all five remove checkboxes of the form.
                if (importTemplate != null)
                {
                    model.RemoveTags = importTemplate.RemoveOldValues;
                    model.RemoveTierPrices = importTemplate.RemoveOldValues;
                    model.RemoveProductAttributeCombinations = importTemplate.RemoveOldValues;
                    model.RemoveRelatedProduct = importTemplate.RemoveOldValues;
                    model.RemoveCrossSellProduct = importTemplate.RemoveOldValues;
                    // The current store's URL is used below to turn backup files in a relative
                    // folder into web addresses.
                    string url = (await _storeContext.GetCurrentStoreAsync()).Url;
                    // Backups are listed only when they are enabled and a folder is set; a
                    // relative folder is mapped under the application root with MapPath before
                    // probing.
                    if (importTemplate.EnableBackUp && !string.IsNullOrWhiteSpace(importTemplate.BackupFolder))
                    {
                        // Any exception while probing the folder or listing files ends the listing
                        // quietly, keeping whatever entries were already added.
                        try
                        {
                            var fileProvider = EngineContext.Current.Resolve<INopFileProvider>();
                            var directoryPath = importTemplate.BackupFolder;
                            if (!System.IO.Path.IsPathRooted(directoryPath))
                            {
                                directoryPath = fileProvider.MapPath(directoryPath);
                            }

                            if (fileProvider.DirectoryExists(directoryPath))
                            {
                                // Matches names made of backup_, the template id, an underscore
                                // and anything else; for template 7 the pattern is "backup_7_*.*",
                                // which does not pick up files of template 70.
                                var files = fileProvider.GetFiles(directoryPath, string.Format("backup_{0}_*.*", importTemplate.Id.ToString()));
                                for (int j = 0; j < files.Length; j++)
                                {
                                    var file = files[j];
                                    // For a relative folder each entry becomes the store URL
                                    // followed by the folder text and the file name; for a rooted
                                    // folder the full file system path is kept.
                                    if (!System.IO.Path.IsPathRooted(importTemplate.BackupFolder))
                                    {
                                        file = $"{url}{importTemplate.BackupFolder}{fileProvider.GetFileName(file)}";
                                    }

                                    model.BackupFiles.Add(file);
                                }
                            }
                        }
                        catch
                        {
                        }
                    }

                    // Prefills the copy dialog with the source template id and a suggested name
                    // built from the Copy.Name.New format and the template's name.
                    model.CopyImportTemplate.Id = importTemplate.Id;
                    model.CopyImportTemplate.Name = string.Format(await _localizationService.GetResourceAsync("Admin.MelveVo.Plugin.Feed.ImportManager.Copy.Name.New"), importTemplate.Name);
                }
            }

            return model;
        }

        /// <summary>
        /// Loads one page of reports for a single template for the nested grid; the three leading
        /// nulls pass no date range and no level. Creation times are stored in UTC and converted to
        /// the current user's time zone for display, and the level enum is shown localized.
        /// </summary>
        public virtual async Task<ImportReportListModel> PrepareImportReportListModelAsync(ImportReportSearchModel searchModel)
        {
            if (searchModel == null)
                throw new ArgumentNullException(nameof(searchModel));

            var importReports = await _importManagerService.GetAllImportReportsAsync(null, null, null, searchModel.ImportTemplateId, searchModel.Page - 1, searchModel.PageSize);

            var model = await new ImportReportListModel().PrepareToGridAsync(searchModel, importReports, () =>
            {
                return importReports.SelectAwait(async x =>
                {
                    var model = x.ToModel<ImportReportModel>();
                    model.CreatedOn = await _dateTimeHelper.ConvertToUserTimeAsync(x.CreatedOnUtc, DateTimeKind.Utc);
                    model.ReportLevel = await _localizationService.GetLocalizedEnumAsync(x.ReportLevel);
                    return model;
                });
            });
            return model;
        }

        /// <summary>
        /// All columns of the template are fetched and then paged in memory by ToPagedList with the
        /// grid's page and size. searchModel.ImportTemplateId must name an existing template,
        /// because every row reads its entity type through GetResourcePrefix and
        /// GetColumnDestinationNameAsync.
        /// </summary>
        public virtual async Task<ImportColumnListModel> PrepareImportColumnListModelAsync(ImportColumnSearchModel searchModel)
        {
            if (searchModel == null)
                throw new ArgumentNullException(nameof(searchModel));

            var importTemplate = await _importManagerService.GetImportTemplateByIdAsync(searchModel.ImportTemplateId);
            var importColumns = (await _importManagerService.GetImportColumnsByImportTemplateIdAsync(searchModel.ImportTemplateId)).ToPagedList(searchModel);

            var model = await new ImportColumnListModel().PrepareToGridAsync(searchModel, importColumns, () =>
            {
                return importColumns.SelectAwait(async x =>
                {
                    var prefix = GetResourcePrefix(importTemplate);
                    var model = x.ToModel<ImportColumnModel>();
                    // ColumnDestinationId holds the stored destination string, which becomes the
                    // same label the editor saw in the drop-down.
                    model.ColumnDestination = await GetColumnDestinationNameAsync(importTemplate, prefix, x.ColumnDestinationId);
                    return model;
                });
            });

            return model;
        }

        /// <summary>
        /// Same pattern as the template search model: an All entry valued "0", then each
        /// ReportLevel member valued by its integer.
        /// </summary>
        public virtual async Task<ReportSearchModel> PrepareReportSearchModelAsync(ReportSearchModel searchModel)
        {
            if (searchModel == null)
                throw new ArgumentNullException(nameof(searchModel));

            searchModel.SetGridPageSize();
            searchModel.AvailableReportLevels.Add(new SelectListItem
            {
                Text = await _localizationService.GetResourceAsync("Admin.Common.All"),
                Value = "0"
            });
            foreach (ReportLevel value in Enum.GetValues(typeof(ReportLevel)))
            {
                searchModel.AvailableReportLevels.Add(new SelectListItem
                {
                    Text = await _localizationService.GetLocalizedEnumAsync(value),
                    Value = ((int)value).ToString()
                });
            }

            return searchModel;
        }

        /// <summary>
        /// Lists reports across templates, filtered by an optional creation date range and an
        /// optional level.
        /// </summary>
        public virtual async Task<ReportListModel> PrepareReportListModelAsync(ReportSearchModel searchModel)
        {
            if (searchModel == null)
                throw new ArgumentNullException(nameof(searchModel));

            // Dates entered in the current user's time zone are converted to UTC to match the
            // stored CreatedOnUtc; a missing value passes null for that bound.
            DateTime? createdOnFromValue = !searchModel.CreatedOnFrom.HasValue ? null : _dateTimeHelper.ConvertToUtcTime(searchModel.CreatedOnFrom.Value, await _dateTimeHelper.GetCurrentTimeZoneAsync());
            // The upper bound is moved one day later, so a To value at midnight of some day
            // becomes midnight of the following day and reports from the chosen day itself fall
            // before it.
            System.DateTime? toUtc = !searchModel.CreatedOnTo.HasValue ? null : _dateTimeHelper.ConvertToUtcTime(searchModel.CreatedOnTo.Value, await _dateTimeHelper.GetCurrentTimeZoneAsync()).AddDays(1.0);
            // A level id of 0, which the All entry posts, or any negative id becomes null; a
            // positive id is cast directly to ReportLevel.
            ReportLevel? reportLevel = searchModel.ReportLevelId <= 0 ? null : ((ReportLevel?)searchModel.ReportLevelId);
            // Template id 0 is passed where the per-template report grid passes a template's id.
            var importReports = await _importManagerService.GetAllImportReportsAsync(createdOnFromValue, toUtc, reportLevel, 0, searchModel.Page - 1, searchModel.PageSize);

            var model = await new ReportListModel().PrepareToGridAsync(searchModel, importReports, () =>
            {
                return importReports.SelectAwait(async x =>
                {
                    // Each row looks up its template only to show the name; the null-conditional
                    // leaves the name null when the lookup returns no template.
                    var importTemplate = await _importManagerService.GetImportTemplateByIdAsync(x.ImportTemplateId);
                    var model = new ImportReportModel
                    {
                        Id = x.Id,
                        ImportTemplateId = x.ImportTemplateId,
                        ImportTemplate = importTemplate?.Name,
                        ReportLevel = await _localizationService.GetLocalizedEnumAsync(x.ReportLevel),
                        FullMessage = x.FullMessage,
                        CreatedOn = await _dateTimeHelper.ConvertToUserTimeAsync(x.CreatedOnUtc, DateTimeKind.Utc)
                    };
                    return model;
                });
            });

            return model;
        }
    }
}
