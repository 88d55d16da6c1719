using System.Collections.Generic;

namespace MelveVo.Plugin.Feed.ImportManager.Core
{
    /// <summary>
    /// Reads and writes the small XML documents kept in ImportTemplate.FTPSettingsXML and ImportTemplate.SheduleSettingsXML
    /// </summary>
    public interface IImportManagerAttributeParser
    {
        /// <summary>
        /// Stores the FTP settings
        /// </summary>
        /// <param name="ftpSettingsXml">Current FTP settings XML (may be null or empty)</param>
        /// <param name="protocol">Protocol: FTP, FTPS or SFTP</param>
        /// <param name="hostName">Host name</param>
        /// <param name="port">Port</param>
        /// <param name="userName">User name</param>
        /// <param name="password">Password</param>
        /// <param name="passiveMode">Whether to use the passive mode</param>
        /// <returns>Updated FTP settings XML</returns>
        string AddFTPSettings(string ftpSettingsXml, string protocol, string hostName, string port, string userName, string password, bool passiveMode);

        /// <summary>
        /// Reads the FTP settings (empty strings and false when the XML is null, empty or invalid)
        /// </summary>
        /// <param name="ftpSettingsXml">FTP settings XML</param>
        /// <param name="protocol">Protocol</param>
        /// <param name="hostname">Host name</param>
        /// <param name="port">Port</param>
        /// <param name="username">User name</param>
        /// <param name="password">Password</param>
        /// <param name="passivemode">Whether to use the passive mode</param>
        void GetFTPSettings(string ftpSettingsXml, out string protocol, out string hostname, out string port, out string username, out string password, out bool passivemode);

        /// <summary>
        /// Stores the schedule settings
        /// </summary>
        /// <param name="sheduleSettingsXml">Current schedule settings XML (may be null or empty)</param>
        /// <param name="dayWeek">Days of the week: ((int)DayOfWeek).ToString(), "0" is Sunday</param>
        /// <param name="time">UTC times "HH:mm"</param>
        /// <returns>Updated schedule settings XML</returns>
        string AddSheduleSettings(string sheduleSettingsXml, IList<string> dayWeek, IList<string> time);

        /// <summary>
        /// Reads the schedule settings (empty lists when the XML is null, empty or invalid)
        /// </summary>
        /// <param name="sheduleSettingsXml">Schedule settings XML</param>
        /// <param name="dayWeeks">Days of the week</param>
        /// <param name="times">UTC times "HH:mm"</param>
        void GetSheduleSettings(string sheduleSettingsXml, out List<string> dayWeeks, out List<string> times);
    }
}
