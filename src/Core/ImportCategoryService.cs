/*
 * Imports one file row as a category or as a category's localized values, store mappings or ACL,
 * on top of the helpers inherited from InsertEntityAbstract. ImportEntityAsync finds the category
 * from the row key, by Id or by name as the template's ProductKey says, and restores a
 * soft-deleted match. For the Category entity type, ImportCategoryAsync then creates or updates
 * the category and sets its parent, picture, discounts and SeName; the other entity types need an
 * existing category. Each path returns whether anything changed, together with an error text that
 * is empty on success.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using MelveVo.Plugin.Feed.ImportManager.Domain;
using MelveVo.Plugin.Feed.ImportManager.Extentions;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Discounts;

namespace MelveVo.Plugin.Feed.ImportManager.Core
{
    /// <summary>
    /// Imports categories (keyed by Id or by name; a name may be a "Parent >> Child" path) and their localized values,
    /// store mappings and ACL
    /// </summary>
    public class ImportCategoryService : InsertEntityAbstract, IImportCategoryService
    {
        #region Utilities

        /// <summary>
        /// Get a category by Id or by name (path)
        /// </summary>
        private async Task<(Category category, string errorMessage)> GetCategoryAsync(ImportTemplate importTemplate, string key)
        {
            // A blank key gives no category and no error, which callers treat like a category that
            // was not found.
            if (string.IsNullOrWhiteSpace(key))
                return (null, "");

            Category category = null;
            switch (importTemplate.ProductKey)
            {
                case ProductKey.Id:
                    // A key that is not an integer is reported as an error, and the row is not
                    // imported.
                    if (!int.TryParse(key, out var id))
                        return (null, $"Category ID was wrong value '{key}'");
                    // An Id of 0 leaves the category null, the same as a miss.
                    if (id != 0)
                        category = await _categoryService.GetCategoryByIdAsync(id);
                    break;
                case ProductKey.Name:
                    category = await _categoryService.GetCategoryByNameAsync(key);
                    break;
            }

            // A soft-deleted match is undeleted and saved at once, even if the row later fails or
            // changes nothing else.
            if (category is not null && category.Deleted)
            {
                category.Deleted = false;
                await _categoryService.UpdateCategoryAsync(category);
            }

            return (category, "");
        }

        /// <summary>
        /// Set the parent category from the "ParentCategory" column (Id or name/path; "0" is none), else from the path of a new category's name key
        /// </summary>
        private async Task<(bool changed, string errorMessage)> UpdateParentCategoryAsync(ImportTemplate importTemplate, Category category, RowItem row)
        {
            var parent = row.NewValues.FirstOrDefault(p => p.DestinationId.Equals("ParentCategory"))?.Value?.Trim();
            // Only a new category that is keyed by a name path and has no ParentCategory value
            // takes its parent from the key. For example, "Tools >> Saws >> Hand" is cut before
            // its last ">>", which gives the parent "Tools >> Saws".
            if (string.IsNullOrEmpty(parent) && category.Id == 0 && importTemplate.ProductKey == ProductKey.Name && row.Key.Contains(">>"))
                parent = row.Key[..row.Key.LastIndexOf(">>")].Trim();
            if (string.IsNullOrEmpty(parent))
                return (false, "");

            // When the value is "0", parentId stays 0, which detaches the category from its
            // parent.
            var parentId = 0;
            if (parent != "0")
            {
                // A numeric value is always taken as an Id, whatever the template's key, so a
                // parent whose name is all digits cannot be found by name.
                var parentCategory = int.TryParse(parent, out var id)
                    ? await _categoryService.GetCategoryByIdAsync(id)
                    : await _categoryService.GetCategoryByNameAsync(parent);
                // An unknown parent is rejected, and so is the category itself as its own parent.
                if (parentCategory is null || parentCategory.Id == category.Id)
                    return (false, $" - <span style=\"color: red;\">Error</span> Wrong parent category '{parent}'.");
                parentId = parentCategory.Id;
            }

            // An unchanged parent reports no change, so on its own it does not cause an update.
            if (category.ParentCategoryId == parentId)
                return (false, "");
            category.ParentCategoryId = parentId;

            return (true, "");
        }

        /// <summary>
        /// Replace the discounts of a category with the ones of the row
        /// </summary>
        private async Task<(bool changed, string errorMessage)> UpdateDiscountsAsync(Category category, RowItem row)
        {
            var (discounts, errorMessage) = await GetDiscountsByIdAsync(row, DiscountType.AssignedToCategories);
            // A discount error, or a row that lists no discounts, leaves the existing mappings
            // untouched, so an empty discount column never clears a category's discounts.
            if (!string.IsNullOrWhiteSpace(errorMessage) || !discounts.Any())
                return (false, errorMessage);

            var changed = false;
            // Only the first row for a category removes mappings of this discount type that are
            // not in its list. The Id is recorded, so later rows for the same category only add,
            // and the category keeps the discounts from all of its rows.
            if (!deletedDiscounts.Contains(category.Id))
            {
                foreach (var discount in (await GetDiscountsAsync(DiscountType.AssignedToCategories)).Where(d => !discounts.Contains(d)))
                {
                    var mapping = await _categoryService.GetDiscountAppliedToCategoryAsync(category.Id, discount.Id);
                    if (mapping != null)
                    {
                        await _categoryService.DeleteDiscountCategoryMappingAsync(mapping);
                        changed = true;
                    }
                }
                deletedDiscounts.Add(category.Id);
            }

            // Existing mappings are skipped, so repeating a discount creates no duplicate mapping.
            foreach (var discount in discounts)
            {
                if (await _categoryService.GetDiscountAppliedToCategoryAsync(category.Id, discount.Id) != null)
                    continue;
                await _categoryService.InsertDiscountCategoryMappingAsync(new DiscountCategoryMapping { EntityId = category.Id, DiscountId = discount.Id });
                changed = true;
            }

            return (changed, "");
        }

        /// <summary>
        /// Insert or update a category with its parent, picture, discounts and SeName
        /// </summary>
        private async Task<(bool importEntity, string errorMessage)> ImportCategoryAsync(ImportTemplate importTemplate, Category category, RowItem row)
        {
            // When CheckEntityAsync rejects the category, the row is skipped with no error text.
            if (!await CheckEntityAsync(importTemplate, category))
                return (false, "");

            var newItem = category is null;
            // A new category starts out published, with both timestamps set to now.
            category ??= new Category { Published = true, CreatedOnUtc = DateTime.UtcNow, UpdatedOnUtc = DateTime.UtcNow };

            var (importEntity, errorMessage) = await UpdatePropertiesAsync(importTemplate, category, row);
            if (!string.IsNullOrWhiteSpace(errorMessage))
                return (false, errorMessage);

            //a new category keyed by name gets the name of the key (the last part of a path)
            if (newItem && importTemplate.ProductKey == ProductKey.Name && string.IsNullOrWhiteSpace(category.Name))
                category.Name = row.Key.Split(">>").Last().Trim();

            // The parent is set before the insert, so a new category is stored together with its
            // parent.
            var (parentChanged, parentError) = await UpdateParentCategoryAsync(importTemplate, category, row);
            if (!string.IsNullOrWhiteSpace(parentError))
                return (false, parentError);

            var (picture, pictureError) = await ImportOnePictureAsync(importTemplate, row, category.Name, category.PictureId, "Picture");
            if (!string.IsNullOrWhiteSpace(pictureError))
                return (false, pictureError);
            if (picture is not null)
            {
                // The old picture is deleted only after the new one has been imported, and only
                // when a new one was imported.
                var oldPicture = category.PictureId == 0 ? null : await _pictureService.GetPictureByIdAsync(category.PictureId);
                if (oldPicture is not null)
                    await _pictureService.DeletePictureAsync(oldPicture);
                category.PictureId = picture.Id;
            }

            // The insert comes before the discount and SeName steps because both of them use the
            // category's Id. An existing category is updated only when something changed.
            if (newItem)
                await _categoryService.InsertCategoryAsync(category);
            else if (importEntity || parentChanged || picture is not null)
            {
                category.UpdatedOnUtc = DateTime.UtcNow;
                await _categoryService.UpdateCategoryAsync(category);
            }

            var (discountsChanged, discountError) = await UpdateDiscountsAsync(category, row);
            if (!string.IsNullOrWhiteSpace(discountError))
                return (false, discountError);

            var seName = row.NewValues.FirstOrDefault(p => p.DestinationId.Equals("SeName"))?.Value;
            // A new category always has its SeName saved, even when the column is empty; an
            // existing one only when the row gives a value.
            if (newItem || !string.IsNullOrWhiteSpace(seName))
                await SaveSeNameAsync(importTemplate, category, seName, category.Name, 0);

            // The row counts as imported if any step inserted or changed something.
            return (newItem || importEntity || parentChanged || picture is not null || discountsChanged, "");
        }

        #endregion

        #region Methods

        /// <summary>
        /// Import one row
        /// </summary>
        /// <param name="importTemplate">Import template</param>
        /// <param name="row">File row</param>
        /// <returns>A task that represents the asynchronous operation; the task result contains whether the entity was imported and the error text</returns>
        public virtual async Task<(bool updateEntity, string errorMessage)> ImportEntityAsync(ImportTemplate importTemplate, RowItem row)
        {
            var debug = new StringBuilder($"ImportCategoryService. ImportEntity. row.Key={row.Key}, EntityType={importTemplate.EntityType}");
            var (category, errorMessage) = await GetCategoryAsync(importTemplate, row.Key);
            var importEntity = false;

            // Only the Category type can work from a null category, because it creates one. The
            // other types stop at the next branch without reporting an error.
            if (string.IsNullOrWhiteSpace(errorMessage) && importTemplate.EntityType == EntityType.Category)
                (importEntity, errorMessage) = await ImportCategoryAsync(importTemplate, category, row);
            else if (string.IsNullOrWhiteSpace(errorMessage) && category is null)
                debug.Append(" - error category == null");
            else if (string.IsNullOrWhiteSpace(errorMessage))
            {
                switch (importTemplate.EntityType)
                {
                    case EntityType.LocalizedCategory:
                        (importEntity, errorMessage) = await SaveLocalizedValueAsync(importTemplate, category, row);
                        var seName = row.NewValues.FirstOrDefault(p => p.DestinationId.Equals("SeName"))?.Value;
                        var (languageId, _) = await GetLanguageIdAsync(row);
                        // A localized SeName is saved only when the row's language resolves to a
                        // non-zero Id, and the SeName is passed as both the name and the source.
                        if (string.IsNullOrWhiteSpace(errorMessage) && !string.IsNullOrWhiteSpace(seName) && languageId != 0)
                        {
                            await SaveSeNameAsync(importTemplate, category, seName, seName, languageId);
                            importEntity = true;
                        }
                        break;
                    case EntityType.StoreMappingCategory:
                        (importEntity, errorMessage) = await SaveStoreMappingValueAsync(importTemplate, category, row);
                        break;
                    case EntityType.AclMappingCategory:
                        (importEntity, errorMessage) = await SaveAclMappingValueAsync(importTemplate, category, row);
                        break;
                }

                // After a store or ACL mapping change the category itself is saved again;
                // localized rows skip this step.
                if (importEntity && importTemplate.EntityType != EntityType.LocalizedCategory)
                    await _categoryService.UpdateCategoryAsync(category);
            }

            // The debug text is written to the log only when showDebugInfo is set.
            if (showDebugInfo)
                await LogMessageAsync($"{debug} - imported={importEntity}, error='{errorMessage}'");

            return (importEntity, errorMessage);
        }

        #endregion
    }
}
