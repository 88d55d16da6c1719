/*
 * Holds plug-in-wide options for the configuration page: database and load-balancer flags, debug
 * output and registration details. Each label is looked up by the resource key in its
 * NopResourceDisplayName attribute, so every key must match an entry in the resource file that
 * InstallLocaleResources loads.
 */
using Nop.Web.Framework.Models;
using Nop.Web.Framework.Mvc.ModelBinding;

namespace MelveVo.Plugin.Feed.ImportManager.Models
{
    /// <summary>
    /// Represents import manager settings model
    /// </summary>
    public record ImportManagerSettingsModel : BaseNopModel
    {
        #region Properties

        [NopResourceDisplayName("Admin.MelveVo.Plugin.Feed.ImportManager.Settings.Fields.UseSQLServer2014")]
        public bool UseSQLServer2014 { get; set; }

        [NopResourceDisplayName("Admin.MelveVo.Plugin.Feed.ImportManager.Settings.Fields.UseLoadBalancer")]
        public bool UseLoadBalancer { get; set; }

        /// <summary>
        /// ZENDATRALogger writes nothing when it is constructed with false for its showDebugInfo
        /// flag.
        /// </summary>
        [NopResourceDisplayName("Admin.MelveVo.Plugin.Feed.ImportManager.Settings.Fields.ShowDebugInfo")]
        public bool ShowDebugInfo { get; set; }

        [NopResourceDisplayName("Admin.MelveVo.Plugin.Feed.ImportManager.Settings.Fields.SerialNumber")]
        public string SerialNumber { get; set; }

        [NopResourceDisplayName("Admin.MelveVo.Plugin.Feed.ImportManager.Settings.Fields.StoreUrl")]
        public string StoreUrl { get; set; }

        [NopResourceDisplayName("Admin.MelveVo.Plugin.Feed.ImportManager.Settings.Fields.IsRegisted")]
        public bool IsRegisted { get; set; }

        #endregion
    }
}
