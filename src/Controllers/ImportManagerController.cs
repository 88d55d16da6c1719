/*
 * Serves the admin pages of the import manager plugin: it lists, creates, edits, copies and
 * deletes import templates, manages their column mappings and import reports, and starts real or
 * trial imports. Each action first checks the AccessImportManager permission and, when that fails,
 * returns an access-denied view (page actions) or a data-tables JSON error (grid actions).
 * Template saves go from the posted model through ToEntity and then PrepareXmlSettings, which
 * writes FTP and schedule form values into the entity's XML fields, before the service stores the
 * entity. Imports go through StartImport, which may first save an uploaded file under the plugin's
 * Import folder and then hands the template to the import thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using MelveVo.Plugin.Feed.ImportManager.Core;
using MelveVo.Plugin.Feed.ImportManager.Domain;
using MelveVo.Plugin.Feed.ImportManager.Extentions;
using MelveVo.Plugin.Feed.ImportManager.Factories;
using MelveVo.Plugin.Feed.ImportManager.Helpers;
using MelveVo.Plugin.Feed.ImportManager.Logger;
using MelveVo.Plugin.Feed.ImportManager.Models;
using MelveVo.Plugin.Feed.ImportManager.Security;
using MelveVo.Plugin.Feed.ImportManager.Services;
using Nop.Core;
using Nop.Core.Infrastructure;
using Nop.Services.Localization;
using Nop.Services.Logging;
using Nop.Services.Messages;
using Nop.Services.Security;
using Nop.Web.Areas.Admin.Controllers;
using Nop.Web.Areas.Admin.Infrastructure.Mapper.Extensions;
using Nop.Web.Framework.Controllers;
using Nop.Web.Framework.Mvc;
using Nop.Web.Framework.Mvc.Filters;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Http;

namespace MelveVo.Plugin.Feed.ImportManager.Controllers
{
    /// <summary>
    /// Admin controller for import templates. Page actions render views from the plugin's own
    /// folder through PrepareViewPath, and grid actions return JSON for the data tables.
    /// </summary>
    public class ImportManagerController : BaseAdminController
    {
        #region Fields

        /// <summary>
        /// Builds the search, list and edit models the views and grids use.
        /// </summary>
        private readonly IImportManagerFactory _importManagerFactory;
        private readonly ImportManagerSettings _importManagerSettings;
        /// <summary>
        /// Stores and loads templates, their column mappings and import reports.
        /// </summary>
        private readonly IImportManagerService _importManagerService;

        /// <summary>
        /// Merges FTP and schedule values into the XML strings kept on a template;
        /// PrepareXmlSettings uses it.
        /// </summary>
        private readonly IImportManagerAttributeParser _importManagerAttributeParser;
        /// <summary>
        /// Tells whether a template's import is already running and starts new runs; StartImport
        /// uses both calls.
        /// </summary>
        private readonly IImportManagerThread _importManagerThread;
        
        private readonly ILocalizationService _localizationService;
        private readonly INotificationService _notificationService;
        private readonly ICustomerActivityService _customerActivityService;
        private readonly IPermissionService _permissionService;

        /// <summary>
        /// Its IsExpired and IsRegisted flags only drive the error notifications in
        /// TestDataPluginRegisted; no action is blocked by them.
        /// </summary>
        private readonly TestDataPlugin _testDataPlugin;

        /// <summary>
        /// Read once from the settings in the constructor, so a change to the setting takes effect
        /// only in controller instances created after it.
        /// </summary>
        private bool _showDebugInfo;
        /// <summary>
        /// Built with the same debug flag; ShowDebugMessage calls it only when the flag is set.
        /// </summary>
        private readonly ZENDATRALogger _fnsLogger;

        #endregion

        #region Ctor
        /// <summary>
        /// Most dependencies arrive by constructor injection, but the attribute parser and the
        /// import thread are resolved from the engine's service locator, so they must be registered
        /// there before the first request reaches this controller.
        /// </summary>
        public ImportManagerController(
            IImportManagerFactory importManagerFactory,
            ImportManagerSettings pluginSettings,
            IImportManagerService importManagerService,
            ILocalizationService localizationService,
            INotificationService notificationService,
            ICustomerActivityService customerActivityService,
            IPermissionService permissionService)
        {
            _importManagerFactory = importManagerFactory;
            _importManagerSettings = pluginSettings;
            _importManagerService = importManagerService;

            _importManagerAttributeParser = EngineContext.Current.Resolve<IImportManagerAttributeParser>();
            _importManagerThread = EngineContext.Current.Resolve<IImportManagerThread>();

            _localizationService = localizationService;
            _notificationService = notificationService;
            _customerActivityService = customerActivityService;
            _permissionService = permissionService;

            _testDataPlugin = new TestDataPlugin();

            // The debug flag is copied out of the settings here and passed to the logger, so both
            // use the same value for the life of this instance.
            _showDebugInfo = _importManagerSettings.showDebugInfo;
            _fnsLogger = new ZENDATRALogger(_showDebugInfo);
        }
        #endregion

        #region Test DataPlugin messages

        /// <summary>
        /// Writes a debug line only when debug output is on; StartImport uses it to trace each
        /// branch it takes.
        /// </summary>
        private async Task ShowDebugMessage(string message)
        {
            if (_showDebugInfo)
            {
                await _fnsLogger.LogMessageAsync(message);
            }
        }
        /// <summary>
        /// Helpers that forward to the notification service; when encode is true the message is
        /// HTML-encoded before it is shown.
        /// </summary>
        private void ErrorNotification(string message, bool encode = true)
        {
            _notificationService.ErrorNotification(message, encode);
        }
        private void SuccessNotification(string message, bool encode = true)
        {
            _notificationService.SuccessNotification(message, encode);
        }
        #endregion

        #region Utilities

        /// <summary>
        /// Prepare XML settings
        /// </summary>
        /// <param name="importTemplate">Task</param>
        /// <param name="model">Task model</param>
        /// <param name="form">Form value</param>
        private void PrepareXmlSettings(ImportTemplate importTemplate, ImportTemplateModel model, IFormCollection form)
        {
            if (model == null)
                throw new ArgumentNullException(nameof(model));

            if (importTemplate == null)
                throw new ArgumentNullException(nameof(importTemplate));

            // The existing XML is passed in, so the parser merges the new values into what is
            // already stored instead of starting from an empty document.
            importTemplate.FTPSettingsXML = _importManagerAttributeParser.AddFTPSettings(importTemplate.FTPSettingsXML,
                                                              model.FTPSettings.Protocol,
                                                              model.FTPSettings.HostName,
                                                              model.FTPSettings.Port,
                                                              model.FTPSettings.UserName,
                                                              model.FTPSettings.Password,
                                                              model.FTPSettings.PassiveMode);

            // IsProductTemplate
            if ((importTemplate.ProductKey == ProductKey.Gtin
                ||
                importTemplate.ProductKey == ProductKey.Sku
                ||
                importTemplate.ProductKey == ProductKey.ManufacturerPartNumber)
                &&
                    !importTemplate.IsProductTemplate())
            {
                importTemplate.ProductKey = ProductKey.Id;
            }

            // SheduleSettings
            var dayWeek = new List<string>();
            // The days arrive as one comma-separated form value. A value such as "1,,3" becomes
            // ["1","3"] because empty entries are removed, and a whitespace-only entry such as " "
            // is dropped by the check inside the loop. An entry like " 2" keeps its space.
            var formValue = form["shedulesettings_dayweek"];
            if (!string.IsNullOrEmpty(formValue))
            {
                var dayWeekValue = formValue.ToString();
                var dayWeekArr = dayWeekValue.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var day in dayWeekArr)
                    if (!String.IsNullOrWhiteSpace(day))
                        dayWeek.Add(day);
            }

            var time = new List<string>();
            // The times are parsed the same way as the days. If the field is missing, the list
            // stays empty and an empty list is passed to the parser.
            var timeFormValue = form["shedulesettings_time"];
            if (!string.IsNullOrEmpty(timeFormValue))
            {
                var timeValue = timeFormValue.ToString();
                var timeArr = timeValue.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var timeItem in timeArr)
                    if (!String.IsNullOrWhiteSpace(timeItem))
                        time.Add(timeItem);
            }

            // Both lists are written into the schedule XML in a single call, on top of the XML the
            // template already had.
            importTemplate.SheduleSettingsXML = _importManagerAttributeParser.AddSheduleSettings(importTemplate.SheduleSettingsXML, dayWeek, time);

            // The model has a separate remove checkbox for each of these five entity types, and
            // the selected one goes into the shared RemoveOldValues field. For any other entity
            // type this switch leaves RemoveOldValues as ToEntity set it.
            switch (importTemplate.EntityType)
            {
                case EntityType.ProductTag:
                    importTemplate.RemoveOldValues = model.RemoveTags;
                    break;
                case EntityType.ProductAttributeCombination:
                    importTemplate.RemoveOldValues = model.RemoveProductAttributeCombinations;
                    break;
                case EntityType.TierPrice:
                    importTemplate.RemoveOldValues = model.RemoveTierPrices;
                    break;
                case EntityType.RelatedProduct:
                    importTemplate.RemoveOldValues = model.RemoveRelatedProduct;
                    break;
                case EntityType.CrossSellProduct:
                    importTemplate.RemoveOldValues = model.RemoveCrossSellProduct;
                    break;
            }
        }

        /// <summary>
        /// Prepare view path
        /// </summary>
        /// <param name="viewName">View name</param>
        /// <returns>View path</returns>
        private string PrepareViewPath(string viewName)
        {
            // Builds the full view path inside the plugin folder. For example, "Edit" becomes
            // ~/Plugins/MelveVo.ImportManager/Views/ImportManager/Edit.cshtml.
            return "~/Plugins/MelveVo.ImportManager/Views/ImportManager/" + viewName + ".cshtml";
        }

        /// <summary>
        /// Adds at most one error notification: the expired message if IsExpired is set, otherwise
        /// the not-registered message if IsRegisted is clear. The page still renders either way.
        /// </summary>
        private async Task TestDataPluginRegisted()
        {
            if (_testDataPlugin.IsExpired)
            {
                ErrorNotification(await _localizationService.GetResourceAsync("Admin.MelveVo.Plugin.Feed.ImportManager.Settings.IsExpired"), true);
            }
            else if (!_testDataPlugin.IsRegisted)
            {
                ErrorNotification(await _localizationService.GetResourceAsync("Admin.MelveVo.Plugin.Feed.ImportManager.Settings.IsNoRegisted"), true);
            }
        }

        #endregion

        /// <summary>
        /// Import templates
        /// </summary>
        /// <returns>Import templates</returns>
        public async Task<IActionResult> List()
        {
            // Renders the empty search page; the grid then loads its rows through the POST
            // overload.
            if (!await _permissionService.AuthorizeAsync(ImportManagerPermissionProvider.AccessImportManager))
                return AccessDeniedView();

            var model = await _importManagerFactory.PrepareImportTemplateSearchModelAsync(new ImportTemplateSearchModel());
            await TestDataPluginRegisted();

            return View(PrepareViewPath("List"), model);
        }

        [HttpPost]
        public async Task<IActionResult> List(ImportTemplateSearchModel searchModel)
        {
            if (!await _permissionService.AuthorizeAsync(ImportManagerPermissionProvider.AccessImportManager))
                return await AccessDeniedDataTablesJson();

            // Returns the list model as JSON for the data table and does not render a view.
            var model = await _importManagerFactory.PrepareImportTemplateListModelAsync(searchModel);

            return Json(model);
        }

        /// <summary>
        /// Create task
        /// </summary>
        /// <returns>New task</returns>
        public async Task<IActionResult> Create()
        {
            if (!await _permissionService.AuthorizeAsync(ImportManagerPermissionProvider.AccessImportManager))
                return AccessDeniedView();

            var model = new ImportTemplateModel();
            // Passes null as the template because no entity exists yet for a new template.
            model = await _importManagerFactory.PrepareImportTemplateModelAsync(model, null, false);
            await TestDataPluginRegisted();

            return View(PrepareViewPath("Create"), model);
        }

        /// <summary>
        /// The save-continue button sets continueEditing. When it is set, the user is sent to Edit
        /// for the new template instead of to the list.
        /// </summary>
        [HttpPost]
        [ParameterBasedOnFormName("save-continue", "continueEditing")]
        public async Task<IActionResult> Create(ImportTemplateModel model, bool continueEditing, IFormCollection form)
        {
            if (!await _permissionService.AuthorizeAsync(ImportManagerPermissionProvider.AccessImportManager))
                return AccessDeniedView();

            // On invalid input nothing is saved; the posted model is prepared again so the form
            // redisplays with the user's values.
            if (ModelState.IsValid)
            {
                var importTemplate = model.ToEntity<ImportTemplate>();

                // Must run before the insert so the FTP and schedule XML and RemoveOldValues are
                // stored with the new row.
                PrepareXmlSettings(importTemplate, model, form);

                await _importManagerService.InsertImportTemplateAsync(importTemplate);

                // The log text is the localized format string with the template name filled in,
                // and the template is attached as the activity's entity. The Id is read after the
                // insert, when it has been assigned.
                await _customerActivityService.InsertActivityAsync("MelveVo.ImportManager.Add", string.Format(await _localizationService.GetResourceAsync("Admin.MelveVo.Plugin.Feed.ImportManager.ImportTemplate.ActivityLog.Add"), importTemplate.Name), importTemplate);
                SuccessNotification(await _localizationService.GetResourceAsync("Admin.MelveVo.Plugin.Feed.ImportManager.ImportTemplate.Added"));

                return continueEditing ? RedirectToAction("Edit", new { id = importTemplate.Id }) : RedirectToAction("List");
            }

            model = await _importManagerFactory.PrepareImportTemplateModelAsync(model, null, false);

            return View(PrepareViewPath("Create"), model);
        }

        /// <summary>
        /// Update task
        /// </summary>
        /// <param name="id">Id task</param>
        /// <returns>Update task</returns>
        public async Task<IActionResult> Edit(int id)
        {
            if (!await _permissionService.AuthorizeAsync(ImportManagerPermissionProvider.AccessImportManager))
                return AccessDeniedView();

            // A missing id sends the user back to the list without an error message.
            var importTemplate = await _importManagerService.GetImportTemplateByIdAsync(id);

            if (importTemplate == null)
                return RedirectToAction("List");

            var model = importTemplate.ToModel<ImportTemplateModel>();

            model = await _importManagerFactory.PrepareImportTemplateModelAsync(model, importTemplate, false);
            await TestDataPluginRegisted();

            return View(PrepareViewPath("Edit"), model);
        }

        /// <summary>
        /// FormValueRequired limits this overload to the save and save-continue buttons. The other
        /// Edit-form buttons (FTP check, column read, start import) are handled by the actions that
        /// share the Edit action name.
        /// </summary>
        [HttpPost]
        [ParameterBasedOnFormName("save-continue", "continueEditing")]
        [FormValueRequired("save", "save-continue")]
        public async Task<IActionResult> Edit(ImportTemplateModel model, bool continueEditing, IFormCollection form)
        {
            if (!await _permissionService.AuthorizeAsync(ImportManagerPermissionProvider.AccessImportManager))
                return AccessDeniedView();

            // The stored entity is loaded first and the posted values are mapped onto it, so
            // fields the model does not carry keep their saved values.
            var importTemplate = await _importManagerService.GetImportTemplateByIdAsync(model.Id);

            if (importTemplate == null)
                return RedirectToAction("List");

            if (ModelState.IsValid)
            {
                importTemplate = model.ToEntity(importTemplate);

                // Runs on the entity after mapping. The FTP and schedule XML are merged into the
                // saved XML, not built from scratch.
                PrepareXmlSettings(importTemplate, model, form);

                await _importManagerService.UpdateImportTemplateAsync(importTemplate);

                await _customerActivityService.InsertActivityAsync("MelveVo.ImportManager.Update", string.Format(await _localizationService.GetResourceAsync("Admin.MelveVo.Plugin.Feed.ImportManager.ImportTemplate.ActivityLog.Edit"), importTemplate.Name), importTemplate);
                SuccessNotification(await _localizationService.GetResourceAsync("Admin.MelveVo.Plugin.Feed.ImportManager.ImportTemplate.Updated"));

                return continueEditing ? RedirectToAction("Edit", new { id = importTemplate.Id }) : RedirectToAction("List");
            }
            // On invalid input the posted model is prepared with the stored entity and the Edit
            // view is shown again, without saving.
            model = await _importManagerFactory.PrepareImportTemplateModelAsync(model, importTemplate, false);

            return View(PrepareViewPath("Edit"), model);
        }

        /// <summary>
        /// Delete task
        /// </summary>
        /// <param name="id">Id task</param>
        /// <returns>List task</returns>
        [HttpPost]
        public async Task<IActionResult> Delete(int id)
        {
            if (!await _permissionService.AuthorizeAsync(ImportManagerPermissionProvider.AccessImportManager))
                return AccessDeniedView();

            // An id that does not exist redirects to the list without deleting anything or logging
            // an activity.
            var importTemplate = await _importManagerService.GetImportTemplateByIdAsync(id);

            if (importTemplate == null)
                return RedirectToAction("List");

            await _importManagerService.DeleteImportTemplateAsync(importTemplate);

            // The name is read from the entity loaded before the delete, so it is still available
            // for the log text.
            await _customerActivityService.InsertActivityAsync("MelveVo.ImportManager.Delete", string.Format(await _localizationService.GetResourceAsync("Admin.MelveVo.Plugin.Feed.ImportManager.ImportTemplate.ActivityLog.Delete"), importTemplate.Name), importTemplate);
            SuccessNotification(await _localizationService.GetResourceAsync("Admin.MelveVo.Plugin.Feed.ImportManager.ImportTemplate.Deleted"));

            return RedirectToAction("List");
        }

        /// <summary>
        /// Test FTP connection specified task
        /// </summary>
        /// <param name="model">Task model</param>
        /// <returns>Update task</returns>
        [HttpPost, ActionName("Edit")]
        [FormValueRequired("checkftpconnection")]
        public async Task<IActionResult> CheckFTPConnection(ImportTemplateModel model)
        {
            if (!await _permissionService.AuthorizeAsync(ImportManagerPermissionProvider.AccessImportManager))
                return AccessDeniedView();

            // The connection is tested with the FTP settings saved on the stored template, not the
            // posted form values, so unsaved edits are not tested until the template is saved.
            var importTemplate = await _importManagerService.GetImportTemplateByIdAsync(model.Id);

            if (importTemplate == null)
                return RedirectToAction("List");

            try
            {
                if (await FTPHelper.CheckConnectionAsync(importTemplate))
                {
                    // These notifications are not encoded. An exception from the check is caught
                    // and its message is shown as an error, so the Edit view still renders.
                    SuccessNotification(await _localizationService.GetResourceAsync("Admin.MelveVo.Plugin.Feed.ImportManager.FTPSettings.Success"), false);
                }
                else
                {
                    ErrorNotification(await _localizationService.GetResourceAsync("Admin.MelveVo.Plugin.Feed.ImportManager.FTPSettings.Error"), false);
                }
            }
            catch (Exception exc)
            {
                ErrorNotification(exc.Message, false);
            }

            // The posted model is prepared again with the stored template so the Edit form comes
            // back with what the user entered.
            model = await _importManagerFactory.PrepareImportTemplateModelAsync(model, importTemplate, false);

            return View(PrepareViewPath("Edit"), model);
        }

        /// <summary>
        /// Import Column mapping
        /// </summary>
        /// <param name="model">Task model</param>
        /// <returns>List Column mapping</returns>
        [HttpPost, ActionName("Edit")]
        [FormValueRequired("readcolumnnames")]
        public async Task<IActionResult> ReadColumnNames(ImportTemplateModel model)
        {
            // This overload handles the readcolumnnames button on the Edit form. It reads no file;
            // it only prepares the model and renders Edit again. The file is read by the overload
            // below.
            if (!await _permissionService.AuthorizeAsync(ImportManagerPermissionProvider.AccessImportManager))
                return AccessDeniedView();

            var importTemplate = await _importManagerService.GetImportTemplateByIdAsync(model.Id);

            if (importTemplate == null)
                return RedirectToAction("List");

            model = await _importManagerFactory.PrepareImportTemplateModelAsync(model, importTemplate, false);

            return View(PrepareViewPath("Edit"), model);
        }

        /// <summary>
        /// Replaces a template's column mappings with the header cells of an uploaded CSV file.
        /// Only the first uploaded file is read, using the template's column delimiter and field
        /// enclosure. If a non-empty file yields no first row, the old mappings stay and the
        /// success message is still shown.
        /// </summary>
        public async Task<IActionResult> ReadColumnNames(int id, IFormCollection form)
        {
            if (!await _permissionService.AuthorizeAsync(ImportManagerPermissionProvider.AccessImportManager))
                return AccessDeniedView();

            var importTemplate = await _importManagerService.GetImportTemplateByIdAsync(id);

            if (importTemplate == null)
                return RedirectToAction("List");

            var importfile = Request.Form.Files.FirstOrDefault();

            // No file, or a zero-length file, shows the failure message and leaves the mappings
            // unchanged.
            if (importfile != null && importfile.Length > 0)
            {
                using (var reader = new CsvFileReader(importfile.OpenReadStream(), importTemplate.ColumnDelimiter, importTemplate.FieldEnclosure))
                {
                    var row = new CsvRow();
                    // Only the first row is read. Every existing mapping is deleted before new
                    // ones are added, so the template ends up with exactly one unmapped column per
                    // header cell, with no destination set.
                    if (await reader.ReadRowAsync(row))
                    {
                        // заголовок
                        var importColumns = await _importManagerService.GetImportColumnsByImportTemplateIdAsync(importTemplate.Id);

                        foreach (var item in importColumns)
                        {
                            await _importManagerService.DeleteImportColumnAsync(item);
                        }

                        foreach (var item in row)
                        {
                            var importColumn = new ImportColumn()
                            {
                                ImportTemplateId = importTemplate.Id,
                                ColumnSource = item
                            };
                            await _importManagerService.InsertImportColumnAsync(importColumn);
                        }
                    }
                }
                SuccessNotification(await _localizationService.GetResourceAsync("Admin.MelveVo.Plugin.Feed.ImportManager.ImportTemplate.ReadColumns.Success"), true);
            }
            else
            {
                ErrorNotification(await _localizationService.GetResourceAsync("Admin.MelveVo.Plugin.Feed.ImportManager.ImportTemplate.ReadColumns.Failed"), true);
            }

            // Every path that gets past the lookup redirects back to Edit, so the mapping grid
            // reloads with the new columns.
            return RedirectToAction("Edit", new { id = importTemplate.Id });
        }

        /// <summary>
        /// Copy Task
        /// </summary>
        /// <param name="model">Task model</param>
        /// <returns>Copy task</returns>
        [HttpPost]
        public async Task<IActionResult> CopyFeed(ImportTemplateModel model)
        {
            // Creates a new template with the given name that copies the source template's listed
            // settings and all of its column mappings.
            if (!await _permissionService.AuthorizeAsync(ImportManagerPermissionProvider.AccessImportManager))
                return AccessDeniedView();

            var copyModel = model.CopyImportTemplate;
            try
            {
                // If the source id does not exist, originalFeed is null and reading its fields
                // throws. The catch then shows the exception message and redirects to Edit for
                // that id.
                var originalFeed = await _importManagerService.GetImportTemplateByIdAsync(copyModel.Id);

                // Only the fields listed here are copied. Any other field of the template keeps
                // its default value on the copy.
                var newFeed = new ImportTemplate
                {
                    ImportFileTypeId = originalFeed.ImportFileTypeId,
                    EntityTypeId = originalFeed.EntityTypeId,
                    EncodingId = originalFeed.EncodingId,
                    ImportActionId = originalFeed.ImportActionId,
                    Name = copyModel.Name,
                    ProductKeyId = originalFeed.ProductKeyId,
                    WarehouseId = originalFeed.WarehouseId,
                    ManufacturerId = originalFeed.ManufacturerId,
                    VendorId = originalFeed.VendorId,
                    AdminComment = originalFeed.AdminComment,
                    SkipFirstLine = originalFeed.SkipFirstLine,
                    RemoveOldValues = originalFeed.RemoveOldValues,
                    RemoveProductAttributes = originalFeed.RemoveProductAttributes,
                    RemoveProductAttributeValues = originalFeed.RemoveProductAttributeValues,
                    RemoveProductSpecifications = originalFeed.RemoveProductSpecifications,
                    RemoveProductSpecificationOptions = originalFeed.RemoveProductSpecificationOptions,
                    RemovePictures = originalFeed.RemovePictures,
                    RemoveAssociatedPicture = originalFeed.RemoveAssociatedPicture,
                    RemoveCategories = originalFeed.RemoveCategories,
                    RemoveManufacturers = originalFeed.RemoveManufacturers,
                    UpdateExistingSpecifications = originalFeed.UpdateExistingSpecifications,
                    AddNewSpecificationOption = originalFeed.AddNewSpecificationOption,
                    ColumnDelimiter = originalFeed.ColumnDelimiter,
                    FieldEnclosure = originalFeed.FieldEnclosure,
                    DecimalDelimiterId = originalFeed.DecimalDelimiterId,
                    DateTimeFormat = originalFeed.DateTimeFormat,
                    EnableBackUp = originalFeed.EnableBackUp,
                    BackupFolder = originalFeed.BackupFolder,
                    FileSourceId = originalFeed.FileSourceId,
                    FileFolder = originalFeed.FileFolder,
                    FileUrl = originalFeed.FileUrl,
                    FileMaskFTP = originalFeed.FileMaskFTP,
                    FTPSettingsXML = originalFeed.FTPSettingsXML,
                    EnableScheduler = originalFeed.EnableScheduler,
                    SheduleSettingsXML = originalFeed.SheduleSettingsXML
                };

                // The copy must be inserted before its mappings are created, because each mapping
                // takes newFeed.Id, which is assigned by the insert.
                await _importManagerService.InsertImportTemplateAsync(newFeed);

                // mapping
                var importColumns = await _importManagerService.GetImportColumnsByImportTemplateIdAsync(originalFeed.Id);

                // Each source mapping is copied with its source column and destination, pointing
                // at the new template.
                foreach (var item in importColumns)
                {
                    var importColumn = new ImportColumn
                    {
                        ImportTemplateId = newFeed.Id,
                        ColumnDestinationId = item.ColumnDestinationId,
                        ColumnSource = item.ColumnSource
                    };
                    await _importManagerService.InsertImportColumnAsync(importColumn);
                }

                SuccessNotification(await _localizationService.GetResourceAsync("Admin.MelveVo.Plugin.Feed.ImportManager.Feed.Copied"));

                // On success the user goes to the copy's Edit page; on failure, back to the source
                // template's Edit page.
                return RedirectToAction("Edit", new { id = newFeed.Id });
            }
            catch (Exception exc)
            {
                ErrorNotification(exc.Message);
                return RedirectToAction("Edit", new { id = copyModel.Id });
            }
        }

        /// <summary>
        /// Import task
        /// </summary>
        /// <param name="Id">Task id</param>
        /// <returns>List task</returns>
        [HttpPost, ActionName("Edit")]
        [FormValueRequired("starttasktemplate")]
        public async Task<IActionResult> StartTaskImport(int Id, IFormFile importzipfile, IFormFile importfile)
        {
            // Both start buttons are posted from the Edit form. They differ only in the fake flag:
            // false here for a real run, true below for a trial run.
            if (!await _permissionService.AuthorizeAsync(ImportManagerPermissionProvider.AccessImportManager))
                return AccessDeniedView();

            return await StartImport(Id, false, importzipfile, importfile);
        }

        /// <summary>
        /// Import task (trial run)
        /// </summary>
        /// <param name="Id">Task id</param>
        /// <returns>List task</returns>
        [HttpPost, ActionName("Edit")]
        [FormValueRequired("starttaskfaketemplate")]
        public async Task<IActionResult> StartTaskFakeImport(int Id, IFormFile importzipfile, IFormFile importfile)
        {
            if (!await _permissionService.AuthorizeAsync(ImportManagerPermissionProvider.AccessImportManager))
                return AccessDeniedView();

            return await StartImport(Id, true, importzipfile, importfile);
        }

        /// <summary>
        /// Starts an import for a template unless one is already running for it. If a run is in
        /// progress, the request just redirects to the list and no message is shown. This action
        /// checks the permission again itself, so the check applies however the action is reached.
        /// </summary>
        public async Task<IActionResult> StartImport(int Id, bool fake, IFormFile importzipfile, IFormFile importfile)
        {
            if (!await _permissionService.AuthorizeAsync(ImportManagerPermissionProvider.AccessImportManager))
                return AccessDeniedView();

            await ShowDebugMessage($"StartImport Id={Id}, fake={fake}");

            // получить шаблон
            var importTemplate = await _importManagerService.GetImportTemplateByIdAsync(Id);

            if (importTemplate == null)
                return RedirectToAction("List");

            if (!_importManagerThread.IsRunning(importTemplate))
            {
                // upload file
                if (importzipfile != null && importzipfile.Length > 0 &&
                    importTemplate.FileSource != FileSource.UploadZipFile)
                {
                    importTemplate.FileSource = FileSource.UploadZipFile;
                    await _importManagerService.UpdateImportTemplateAsync(importTemplate);
                }

                if (importfile != null && importfile.Length > 0 &&
                    importTemplate.FileSource != FileSource.UploadFile)
                {
                    importTemplate.FileSource = FileSource.UploadFile;
                    await _importManagerService.UpdateImportTemplateAsync(importTemplate);
                }

                // File sources other than the two upload types skip the file-saving step and go
                // straight to the run.
                if (importTemplate.FileSource == FileSource.UploadZipFile || importTemplate.FileSource == FileSource.UploadFile)
                {
                    IFormFile tmpimportfile = null;
                    if (importTemplate.FileSource == FileSource.UploadZipFile)
                        tmpimportfile = importzipfile;
                    else if (importTemplate.FileSource == FileSource.UploadFile)
                        tmpimportfile = importfile;

                    // The source can be an upload type with no matching file in this request, for
                    // example a template already set to UploadFile when no file was sent. The
                    // import is then not started and the user is sent back to the list.
                    if (tmpimportfile == null)
                    {
                        await ShowDebugMessage($"StartImport Id={Id}, fake={fake}, tmpimportfile == null");
                        return RedirectToAction("List");
                    }

                    var fileProvider = EngineContext.Current.Resolve<INopFileProvider>();
                    var pathImport = fileProvider.Combine(fileProvider.MapPath("~/Plugins/MelveVo.ImportManager"), "Import");
                    // The file name comes from UploadZipFileHelper for this template.
                    // FileMode.Create overwrites any earlier file with the same name in the Import
                    // folder.
                    var pathimportfile = fileProvider.Combine(pathImport, UploadZipFileHelper.CreateImportFileName(importTemplate));

                    await ShowDebugMessage($"StartImport Id={Id}, fake={fake}, pathimportfile={pathimportfile}");

                    try
                    {
                        if (!fileProvider.DirectoryExists(pathImport))
                        {
                            fileProvider.CreateDirectory(pathImport);
                        }

                        // The stream is disposed before the run starts, so the whole upload is on
                        // disk when the import thread begins.
                        using (var fileStream = new FileStream(pathimportfile, FileMode.Create))
                        {
                            await tmpimportfile.CopyToAsync(fileStream);
                        }

                        await ShowDebugMessage($"StartImport Id={Id}, fake={fake}, the file was stored in them folder.");
                    }
                    catch (Exception exc)
                    {
                        // A failure while creating the folder or writing the file is logged when
                        // debug output is on, shown to the user, and stops the import before it
                        // starts.
                        await ShowDebugMessage($"Error. StartImport Id={Id}, fake={fake}, message={exc.Message}");
                        ErrorNotification("Error. " + exc.Message, true);
                        return RedirectToAction("List");
                    }
                }

                // The fake flag is passed through to the thread, which decides what a trial run
                // does. The delay after it holds the response for two seconds before the redirect
                // to the list.
                await _importManagerThread.RunAsync(importTemplate, fake);
                // выдержка для запуска потока
                await Task.Delay(2000);
            }

            return RedirectToAction("List");
        }

        /// <summary>
        /// List ImportColumn mapping
        /// </summary>
        /// <param name="searchModel">Selected task</param>
        /// <returns>List Import Column mapping</returns>
        [HttpPost]
        public async Task<IActionResult> ImportColumnList(ImportColumnSearchModel searchModel)
        {
            if (!await _permissionService.AuthorizeAsync(ImportManagerPermissionProvider.AccessImportManager))
                return await AccessDeniedDataTablesJson();

            // Returns one template's mapping rows as JSON for the Edit page grid.
            var model = await _importManagerFactory.PrepareImportColumnListModelAsync(searchModel);

            return Json(model);
        }

        [HttpPost]
        public async Task<IActionResult> ImportColumnDelete(int id)
        {
            if (!await _permissionService.AuthorizeAsync(ImportManagerPermissionProvider.AccessImportManager))
                return await AccessDeniedDataTablesJson();

            // Deleting an id that no longer exists does nothing, and the empty JSON result is
            // still returned.
            var importColumn = await _importManagerService.GetImportColumnByIdAsync(id);

            if (importColumn is not null)
                await _importManagerService.DeleteImportColumnAsync(importColumn);

            return new NullJsonResult();
        }

        /// <summary>
        /// Overwrites the source column and destination of an existing mapping. An unknown id
        /// throws ArgumentException, unlike the delete action, which ignores an unknown id.
        /// </summary>
        public async Task<IActionResult> ImportColumnUpdate(ImportColumnModel model)
        {
            if (!await _permissionService.AuthorizeAsync(ImportManagerPermissionProvider.AccessImportManager))
                return await AccessDeniedDataTablesJson();

            ImportColumn importColumn = await _importManagerService.GetImportColumnByIdAsync(model.Id);

            if (importColumn == null)
                throw new ArgumentException("No importColumn mapping found with the specified id");

            importColumn.ColumnSource = model.ColumnSource;
            importColumn.ColumnDestinationId = model.ColumnDestinationId;
            await _importManagerService.UpdateImportColumnAsync(importColumn);

            return new NullJsonResult();
        }

        [HttpPost]
        public async Task<IActionResult> ImportColumnAdd(ImportColumnModel model)
        {
            if (!await _permissionService.AuthorizeAsync(ImportManagerPermissionProvider.AccessImportManager))
                return await AccessDeniedDataTablesJson();

            // A mapping whose destination is "None" is not stored, yet the response still reports
            // Result true.
            if (model.ColumnDestinationId != "None")
            {
                ImportColumn importColumn = new ImportColumn()
                {
                    ImportTemplateId = model.ImportTemplateId,
                    ColumnSource = model.ColumnSource,
                    ColumnDestinationId = model.ColumnDestinationId
                };
                await _importManagerService.InsertImportColumnAsync(importColumn);
            }

            return Json(new { Result = true });
        }

        /// <summary>
        /// List Import Report
        /// </summary>
        /// <param name="searchModel">Selected task</param>
        /// <returns>List Import Report</returns>
        [HttpPost]
        public async Task<IActionResult> ImportReportList(ImportReportSearchModel searchModel)
        {
            if (!await _permissionService.AuthorizeAsync(ImportManagerPermissionProvider.AccessImportManager))
                return await AccessDeniedDataTablesJson();

            // Returns report rows as JSON for the report grid.
            var model = await _importManagerFactory.PrepareImportReportListModelAsync(searchModel);

            return Json(model);
        }

        [HttpPost]
        public async Task<IActionResult> ImportReportDelete(int id)
        {
            if (!await _permissionService.AuthorizeAsync(ImportManagerPermissionProvider.AccessImportManager))
                return await AccessDeniedDataTablesJson();

            // An unknown report id is ignored, and the empty JSON result is still returned.
            var importReport = await _importManagerService.GetImportReportByIdAsync(id);

            if (importReport is not null)
                await _importManagerService.DeleteImportReportAsync(importReport);

            return new NullJsonResult();
        }

        public async Task<IActionResult> LogList()
        {
            if (!await _permissionService.AuthorizeAsync(ImportManagerPermissionProvider.AccessImportManager))
                return AccessDeniedView();

            // Renders the report log page; its grid rows come from the POST overload below.
            var model = await _importManagerFactory.PrepareReportSearchModelAsync(new ReportSearchModel());

            await TestDataPluginRegisted();

            return View(PrepareViewPath("LogList"), model);
        }

        [HttpPost]
        public async Task<IActionResult> LogList(ReportSearchModel searchModel)
        {
            if (!await _permissionService.AuthorizeAsync(ImportManagerPermissionProvider.AccessImportManager))
                return await AccessDeniedDataTablesJson();

            var model = await _importManagerFactory.PrepareReportListModelAsync(searchModel);

            return Json(model);
        }

        /// <summary>
        /// Shares the LogList action name and is chosen by the clearallreports form button. It
        /// deletes all import reports and shows the platform's generic log-cleared message.
        /// </summary>
        [HttpPost, ActionName("LogList")]
        [FormValueRequired("clearallreports")]
        public virtual async Task<IActionResult> ClearAllReports()
        {
            if (!await _permissionService.AuthorizeAsync(ImportManagerPermissionProvider.AccessImportManager))
                return AccessDeniedView();

            await _importManagerService.ClearImportReportsAsync();

            SuccessNotification(await _localizationService.GetResourceAsync("Admin.System.Log.Cleared"), true);

            return RedirectToAction("LogList");
        }

        [HttpPost]
        public virtual async Task<IActionResult> DeleteSelectedReports(ICollection<int> selectedIds)
        {
            if (!await _permissionService.AuthorizeAsync(ImportManagerPermissionProvider.AccessImportManager))
                return AccessDeniedView();

            if (selectedIds != null)
            {
                // The selected ids are loaded as entities and deleted together. A null id
                // collection deletes nothing, and Result true is returned either way.
                await _importManagerService.DeleteImportReportsAsync((await _importManagerService.GetImportReportByIdsAsync(selectedIds.ToArray())).ToList());
            }
            return Json(new { Result = true });
        }
    }
}
