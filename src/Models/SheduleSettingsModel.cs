using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Mvc.Rendering;
using Nop.Web.Framework.Models;
using Nop.Web.Framework.Mvc.ModelBinding;

namespace MelveVo.Plugin.Feed.ImportManager.Models
{
    /// <summary>
    /// Represents the schedule settings of an import template (kept as XML in ImportTemplate.SheduleSettingsXML)
    /// </summary>
    public record SheduleSettingsModel : BaseNopModel
    {
        #region Ctor

        public SheduleSettingsModel()
        {
            //days of the week: "0" (Sunday) .. "6"
            DayWeeks = new List<SelectListItem>();
            for (var day = 0; day < 7; day++)
                DayWeeks.Add(new SelectListItem { Text = ((DayOfWeek)day).ToString(), Value = day.ToString() });

            //UTC times in half-hour steps, as the scheduler runs every 30 minutes
            Times = new List<SelectListItem>();
            for (var minutes = 0; minutes < 24 * 60; minutes += 30)
            {
                var time = $"{minutes / 60:00}:{minutes % 60:00}";
                Times.Add(new SelectListItem { Text = time, Value = time });
            }
        }

        #endregion

        #region Properties

        [NopResourceDisplayName("Admin.MelveVo.Plugin.Feed.ImportManager.SheduleSettings.Fields.DayWeeks")]
        public IList<SelectListItem> DayWeeks { get; set; }

        [NopResourceDisplayName("Admin.MelveVo.Plugin.Feed.ImportManager.SheduleSettings.Fields.Times")]
        public IList<SelectListItem> Times { get; set; }

        #endregion
    }
}
