/*
 * Converts an import template's FTP and schedule settings to and from compact XML strings. Every
 * method first passes its input through ParseOrCreate, so null, blank, malformed or wrongly rooted
 * XML acts as an empty document: the getters then return empty strings, false and empty lists, and
 * the writers start from scratch. The writers change only their own elements in the parsed root
 * and return it on one line, so other elements already present are kept, and the getters read the
 * same names back.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace MelveVo.Plugin.Feed.ImportManager.Core
{
    /// <summary>
    /// Reads and writes the FTP and schedule settings XML of an import template
    /// </summary>
    public class ImportManagerAttributeParser : IImportManagerAttributeParser
    {
        #region Constants

        /// <summary>
        /// Writers and readers share these names; renaming a root makes stored XML fail the root
        /// check in ParseOrCreate, so it reads as empty.
        /// </summary>
        private const string FTP_ROOT = "FTPSettings";
        private const string SHEDULE_ROOT = "SheduleSettings";
        private const string DAY_WEEK = "DayWeek";
        private const string TIME = "Time";

        #endregion

        #region Utilities

        /// <summary>
        /// Parses the XML, or starts a new document when it is null, empty or invalid
        /// </summary>
        /// <param name="xml">XML</param>
        /// <param name="rootName">Root element name</param>
        /// <returns>Root element</returns>
        protected virtual XElement ParseOrCreate(string xml, string rootName)
        {
            if (!string.IsNullOrWhiteSpace(xml))
            {
                try
                {
                    var root = XElement.Parse(xml);
                    // A well-formed document with a different root is dropped as well, e.g.
                    // "<Other/>" asked for as FTPSettings gives an empty <FTPSettings/>.
                    if (root.Name.LocalName == rootName)
                        return root;
                }
                catch (XmlException)
                {
                    //invalid XML is replaced
                }
            }

            return new XElement(rootName);
        }

        #endregion

        #region Methods

        /// <inheritdoc />
        public virtual string AddFTPSettings(string ftpSettingsXml, string protocol, string hostName, string port, string userName, string password, bool passiveMode)
        {
            var root = ParseOrCreate(ftpSettingsXml, FTP_ROOT);

            // SetElementValue replaces the one element of that name or adds it, but would remove
            // it for null, so nulls become empty strings and every element stays present.
            root.SetElementValue("Protocol", protocol ?? string.Empty);
            root.SetElementValue("HostName", hostName ?? string.Empty);
            root.SetElementValue("Port", port ?? string.Empty);
            root.SetElementValue("UserName", userName ?? string.Empty);
            root.SetElementValue("Password", password ?? string.Empty);
            root.SetElementValue("PassiveMode", passiveMode);

            return root.ToString(SaveOptions.DisableFormatting);
        }

        /// <inheritdoc />
        public virtual void GetFTPSettings(string ftpSettingsXml, out string protocol, out string hostname, out string port, out string username, out string password, out bool passivemode)
        {
            var root = ParseOrCreate(ftpSettingsXml, FTP_ROOT);

            protocol = (string)root.Element("Protocol") ?? string.Empty;
            hostname = (string)root.Element("HostName") ?? string.Empty;
            port = (string)root.Element("Port") ?? string.Empty;
            username = (string)root.Element("UserName") ?? string.Empty;
            password = (string)root.Element("Password") ?? string.Empty;
            // A missing or unparsable PassiveMode reads as false.
            passivemode = bool.TryParse((string)root.Element("PassiveMode"), out var passive) && passive;
        }

        /// <inheritdoc />
        public virtual string AddSheduleSettings(string sheduleSettingsXml, IList<string> dayWeek, IList<string> time)
        {
            var root = ParseOrCreate(sheduleSettingsXml, SHEDULE_ROOT);

            //the posted selection replaces the stored one
            root.Elements(DAY_WEEK).Remove();
            root.Elements(TIME).Remove();

            // Blank entries are dropped and the rest trimmed before duplicates are removed, so ["
            // Mon", "Mon", ""] writes one DayWeek element "Mon"; a null list writes none.
            foreach (var day in (dayWeek ?? new List<string>()).Where(d => !string.IsNullOrWhiteSpace(d)).Select(d => d.Trim()).Distinct())
                root.Add(new XElement(DAY_WEEK, day));

            foreach (var t in (time ?? new List<string>()).Where(t => !string.IsNullOrWhiteSpace(t)).Select(t => t.Trim()).Distinct())
                root.Add(new XElement(TIME, t));

            return root.ToString(SaveOptions.DisableFormatting);
        }

        /// <inheritdoc />
        public virtual void GetSheduleSettings(string sheduleSettingsXml, out List<string> dayWeeks, out List<string> times)
        {
            var root = ParseOrCreate(sheduleSettingsXml, SHEDULE_ROOT);

            dayWeeks = root.Elements(DAY_WEEK).Select(e => e.Value).ToList();
            times = root.Elements(TIME).Select(e => e.Value).ToList();
        }

        #endregion
    }
}
