/*
 * Plugin settings read and saved through the setting service; install writes SerialNumber,
 * showDebugInfo and Version, and updates compare Version against 224.
 */
using Nop.Core.Configuration;
using Nop.Web.Framework.Models;

namespace MelveVo.Plugin.Feed.ImportManager
{
    public class ImportManagerSettings : ISettings
    {
        public bool UseSQLServer2014 { get; set; }

        public bool UseLoadBalancer { get; set; }

        public bool showDebugInfo { get; set; }

        public string SerialNumber { get; set; }

        public int Version { get; set; }
    }
}
