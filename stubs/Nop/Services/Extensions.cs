// Stand-in for nopCommerce 4.60 (Nop.Services): extensions building select lists from enums.
using Microsoft.AspNetCore.Mvc.Rendering;
using Nop.Core.Infrastructure;
using Nop.Services.Localization;

namespace Nop.Services
{
    /// <summary>
    /// Extensions
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// Builds a select list of the enum values (value = the number, text = ILocalizationService.GetLocalizedEnumAsync),
        /// the current value selected when markCurrentAsSelected
        /// </summary>
        public static async Task<SelectList> ToSelectListAsync<TEnum>(this TEnum enumObj,
            bool markCurrentAsSelected = true, int[] valuesToExclude = null) where TEnum : struct
        {
            if (!typeof(TEnum).IsEnum)
                throw new ArgumentException("An Enumeration type is required.", nameof(enumObj));

            var localizationService = EngineContext.Current.Resolve<ILocalizationService>();

            var values = new List<SelectListItem>();
            foreach (var enumValue in Enum.GetValues(typeof(TEnum)).Cast<TEnum>())
            {
                var id = Convert.ToInt32(enumValue);
                if (valuesToExclude?.Contains(id) ?? false)
                    continue;

                values.Add(new SelectListItem { Value = id.ToString(), Text = await localizationService.GetLocalizedEnumAsync(enumValue) });
            }

            return new SelectList(values, nameof(SelectListItem.Value), nameof(SelectListItem.Text),
                markCurrentAsSelected ? Convert.ToInt32(enumObj).ToString() : null);
        }
    }
}
