using Nop.Core.Domain.Catalog;
using Nop.Core.Infrastructure;
using Nop.Data;
using Nop.Services.Catalog;
using System.Linq;
using System.Threading.Tasks;

namespace MelveVo.Plugin.Feed.ImportManager.Extentions
{
    /// <summary>
    /// Extentions methodss for CategoryService
    /// </summary>
    public static class CategoryServiceExtentions
    {
        /// <summary>
        /// Returns category object searched by category name. 
        /// Nested names separated by ">>" are supported
        /// </summary>
        /// <param name="categoryService">Category service</param>
        /// <param name="name">Category name</param>
        /// <returns>Category</returns>
        public static async Task<Category> GetCategoryByNameAsync(this ICategoryService categoryService, string name)
        {
            //if string is empty it couldn't be category name
            if (string.IsNullOrWhiteSpace(name)) return null;
            IRepository<Category> categoryRepository = EngineContext.Current.Resolve<IRepository<Category>>();
            //find category - note: in case of there are more than one category with the same name in different parts of the tree 
            //will be returned first entry, because .FirstOrDefault() 
            var categoryByName = await categoryRepository.Table
                .Where(category => category.Name == name && !category.Deleted).FirstOrDefaultAsync();
            //category is found
            if (categoryByName != null) return categoryByName;
            //name is not nested with ">>"
            if (!name.Contains(">>")) return categoryByName;
            //find nested name level by level
            int parentCategoryId = 0;
            // Segments are trimmed and empty ones are dropped, so "A >> >> B " resolves the same
            // as "A>>B". The exact full-name lookup above runs on the untrimmed string.
            foreach (string categoryName in name.Split(new string[] { ">>" }, System.StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim()))
            {
                // Each level must be a direct child of the previous match, starting from the root
                // (ParentCategoryId 0). For example, "Electronics >> Phones" finds the root
                // "Electronics", then "Phones" under it.
                categoryByName = await categoryRepository.Table
                    .Where(category => category.Name == categoryName && !category.Deleted && category.ParentCategoryId == parentCategoryId).FirstOrDefaultAsync();
                // A missing level means no match. No categories are created here.
                if (categoryByName == null) return null;
                parentCategoryId = categoryByName.Id;
            }
            return categoryByName;
        }
    }
}
