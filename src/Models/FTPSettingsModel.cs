/*
 * Carries an import template's FTP connection fields to and from the admin form, matching the
 * values AddFTPSettings and GetFTPSettings write and read.
 */
using System.Collections.Generic;
using Microsoft.AspNetCore.Mvc.Rendering;
using Nop.Web.Framework.Models;
using Nop.Web.Framework.Mvc.ModelBinding;

namespace MelveVo.Plugin.Feed.ImportManager.Models
{
    /// <summary>
    /// Represents the FTP settings of an import template (kept as XML in ImportTemplate.FTPSettingsXML)
    /// </summary>
    public record FTPSettingsModel : BaseNopModel
    {
        #region Ctor

        /// <summary>
        /// ProtocolValues starts empty but not null, so a view can list it before any options are
        /// added.
        /// </summary>
        public FTPSettingsModel()
        {
            ProtocolValues = new List<SelectListItem>();
        }

        #endregion

        #region Properties

        [NopResourceDisplayName("Admin.MelveVo.Plugin.Feed.ImportManager.FTPSettings.Fields.Protocol")]
        public string Protocol { get; set; }

        [NopResourceDisplayName("Admin.MelveVo.Plugin.Feed.ImportManager.FTPSettings.Fields.HostName")]
        public string HostName { get; set; }

        /// <summary>
        /// Port is text, like the XML element it maps to, so nothing here checks that it is
        /// numeric.
        /// </summary>
        [NopResourceDisplayName("Admin.MelveVo.Plugin.Feed.ImportManager.FTPSettings.Fields.Port")]
        public string Port { get; set; }

        [NopResourceDisplayName("Admin.MelveVo.Plugin.Feed.ImportManager.FTPSettings.Fields.UserName")]
        public string UserName { get; set; }

        [NopResourceDisplayName("Admin.MelveVo.Plugin.Feed.ImportManager.FTPSettings.Fields.Password")]
        public string Password { get; set; }

        /// <summary>
        /// Comes back as false when the stored XML lacks a valid PassiveMode.
        /// </summary>
        [NopResourceDisplayName("Admin.MelveVo.Plugin.Feed.ImportManager.FTPSettings.Fields.PassiveMode")]
        public bool PassiveMode { get; set; }

        public IList<SelectListItem> ProtocolValues { get; set; }

        #endregion
    }
}
