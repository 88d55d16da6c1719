using MelveVo.Plugin.Feed.ImportManager.Core;
using MelveVo.Plugin.Feed.ImportManager.Domain;
using MelveVo.Plugin.Feed.ImportManager.Extentions;
using MelveVo.Plugin.Feed.ImportManager.Logger;
using Nop.Core.Infrastructure;
using Nop.Services.Logging;
using Renci.SshNet;
using Renci.SshNet.Sftp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace MelveVo.Plugin.Feed.ImportManager.Helpers
{
    /// <summary>
    /// Holds no fields; each method resolves its settings, parser and loggers from EngineContext on
    /// every call.
    /// </summary>
    public static class FTPHelper
    {
        /// <summary>
        /// Splits a path at its last slash into a folder with one leading slash and a file name.
        /// "/exportdata/newproducts.xml" and "exportdata/newproducts.xml" both give folder
        /// "/exportdata" and file "newproducts.xml", "a/b/c.csv" gives "/a/b" and "c.csv", and a
        /// bare "c.csv" gives folder "" and file "c.csv". Null or whitespace input becomes "" so
        /// that the StartsWith call below never sees null, and it gives "" for both outputs.
        /// </summary>
        public static void GetFolderAndFile(string filemask, out string folder, out string file)
        {
            //для надёжности непустая строка, обрезка пробелов
            if (string.IsNullOrWhiteSpace(filemask))
                filemask = "";

            //из ftp может прийти строка вида /exportdata/newproducts.xml
            if (filemask.StartsWith("/"))
            {
                // Only one leading slash is removed, so "//x" becomes "/x", whose last slash sits
                // at index 0 and gives folder "/" and file "x".
                filemask = filemask.Substring(1);
            }

            // Defaults for a mask without any slash: the whole string is the file and there is no
            // folder.
            file = filemask;
            folder = "";

            if (!string.IsNullOrWhiteSpace(filemask) && filemask.Contains("/"))
            {
                //ищем последний символ /, всё что левее это folder
                int i = filemask.LastIndexOf("/");
                folder = "/" + filemask.Substring(0, i);//добавляем первый символ
                file = filemask.Substring(i + 1);
            }
        }







        /// <summary>
        ///     Метод проверяет, что конектится к FTP = true или false
        /// </summary>       
        public static async Task<bool> CheckConnectionAsync(ImportTemplate importTemplate)
        {
            // With no template there is nowhere to save a report, so this returns false silently.
            if (importTemplate == null)
                return false;

            // The report starts with a UTC timestamp and the template id. One success or error
            // line is appended later, and the whole list is saved once with the matching
            // ReportLevel.
            var reportMessages = new List<string>
            {
                string.Format("{0:dd.MM.yyyy H:mm:ss}", DateTime.UtcNow),
                string.Format("CheckConnection. importTemplate.Id={0}", importTemplate.Id)
            };

            //читаем данные из ftp образца
            string protocol = string.Empty;
            string hostname = string.Empty;
            string port = string.Empty;
            string username = string.Empty;
            string password = string.Empty;
            bool passivemode = false;
            // The parser fills all six out values from the template's settings XML. Port stays a
            // string, so each branch below interprets it in its own way.
            EngineContext
                .Current
                .Resolve<IImportManagerAttributeParser>()
                .GetFTPSettings(importTemplate.FTPSettingsXML, out protocol, out hostname, out port, out username, out password, out passivemode);

            // A missing protocol or host returns false without writing any report.
            if (string.IsNullOrWhiteSpace(protocol))
                return false;

            if (string.IsNullOrWhiteSpace(hostname))
                return false;



            var result = false;

            // Lowercased so that "SFTP" or "FTPS" typed in the settings still reach the right
            // branch.
            protocol = protocol.ToLower();

            //может быть указан последний символ /, его обрезаем
            if (hostname.EndsWith("/"))
                hostname = hostname.Substring(0, hostname.Length - 1);



            //если указан SFTP
            if (protocol == "sftp")
            {
                hostname = hostname.ToLower();

                if (hostname.StartsWith("sftp://"))
                    hostname = hostname.Substring(7);

                int i = hostname.IndexOf("/");
                if (i > 0)
                {
                    hostname = hostname.Substring(0, i);
                }

                //читаем port
                int portSFTP = 0;
                // An empty or non-numeric port leaves 0. There is no default SFTP port here.
                int.TryParse(port, out portSFTP);

                // With port 0 no connection is attempted and no report is saved, so the method
                // returns false.
                if (portSFTP != 0)
                {
                    try
                    {
                        // The client is disposed by the using block. Result becomes true only when
                        // Connect returns and IsConnected reports true.
                        using (SftpClient client = new SftpClient(hostname, portSFTP, username, password))
                        {
                            client.Connect();

                            if (client.IsConnected == true)
                            {
                                result = true;
                                reportMessages.Add("The SFTP connection works.");
                                await importTemplate.SaveReportAsync(reportMessages, ReportLevel.Success);
                            }
                        }
                    }
                    catch (Exception exc)
                    {
                        // Any SFTP failure, such as a refused connection or rejected credentials,
                        // is stored as an Error report, and result stays false.
                        reportMessages.Add(string.Format("Error (CheckConnection) message {0}", exc.Message));
                        await importTemplate.SaveReportAsync(reportMessages, ReportLevel.Error);
                    }
                }
            }
            else//если указан FTP или FTPS
            {
                string pattern = "{0}://{1}{2}";

                //пример: ftp://localhost:21                
                string proto = "ftp";//для прямого обращения к FTPS из FTPWebRequest передаём представляемся как FTP

                // A non-empty port gets its colon here, so the pattern can place it directly after
                // the host.
                string s_port = string.IsNullOrWhiteSpace(port) ? "" : ":" + port;
                string uriString = string.Format(pattern, proto, hostname, s_port);

                try
                {
                    //Получение списка файлов
                    var ftpRequest = WebRequest.Create(new Uri(uriString)) as FtpWebRequest;
                    // Listing the server's root directory is the probe. The response is closed
                    // right away, because only whether GetResponseAsync succeeds matters.
                    ftpRequest.Method = WebRequestMethods.Ftp.ListDirectory;
                    ftpRequest.UsePassive = passivemode;//активный и пассивный режим
                    ftpRequest.Credentials = new NetworkCredential(username, password);

                    //for ftps
                    if (protocol == "ftps")
                    {
                        ftpRequest.EnableSsl = true;
                        // The certificate callback assigned below is the static one on
                        // ServicePointManager, so it applies to every later request in the
                        // process, not just this one. It accepts a certificate only when the chain
                        // has no policy errors.
                        ftpRequest.UsePassive = true;

                        //проверить, что сертификат сервера не истёк, и прочее
                        if (protocol == "ftps")
                            ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, policyErrors) => policyErrors == SslPolicyErrors.None;
                    }


                    (await ftpRequest.GetResponseAsync()).Close();

                    // Reached only when the server answered the listing without throwing.
                    result = true;
                    reportMessages.Add("The FTP/FTPS connection works.");
                    await importTemplate.SaveReportAsync(reportMessages, ReportLevel.Success);
                }
                catch (WebException wexc)
                {
                    // A WebException can carry the server's FtpWebResponse. When there is no
                    // response, the null-conditional leaves the status code blank in the message.
                    FtpWebResponse response = wexc.Response as FtpWebResponse;

                    reportMessages.Add(string.Format("Error (CheckConnection) message {0}, StatusCode={1}", wexc.Message, response?.StatusCode));
                    await importTemplate.SaveReportAsync(reportMessages, ReportLevel.Error);

                }
                catch (Exception exc)
                {
                    // Other failures land here, for example a UriFormatException when the host
                    // cannot form a valid URI.
                    reportMessages.Add(string.Format("Error (CheckConnection) message {0}", exc.Message));
                    await importTemplate.SaveReportAsync(reportMessages, ReportLevel.Error);
                }
            }

            // True only after a successful connection or listing. Every other path returns false.
            return result;
        }





        /// <summary>
        ///     Метод получает список файлов из папки FTP по маске.
        ///     mask может иметь вид /subfolder1/subfolder2/export.csv
        ///     1. Сначала всегда читаем все файлы из папки, потом выбираем подходящие по маске.
        ///     Таким образом реализуется маска типа *.* для чтения всех файлов из папки.        
        ///     
        ///     Метод пишет в errors сообщения об ошибках.
        /// </summary>
        public static async Task<IList<string>> GetFilesAsync(ImportTemplate importTemplate, List<string> errors)
        {
            //debug
            var importManagerSettings = EngineContext.Current.Resolve<ImportManagerSettings>();
            // The debug flag is read on every call, and the logger is created with it. Every debug
            // write below is also gated on the same flag.
            var showDebugInfo = importManagerSettings.showDebugInfo;
            ZENDATRALogger zendatraLogger = new ZENDATRALogger(showDebugInfo);


            // Returned empty on every failure path, so callers must check errors to tell an empty
            // folder from a failed listing. Both importTemplate and errors are dereferenced
            // without a null check.
            var files = new List<string>();

            //читаем данные из ftp образца
            string protocol = string.Empty;
            string hostname = string.Empty;
            string port = string.Empty;
            string username = string.Empty;
            string password = string.Empty;
            bool passivemode = false;
            EngineContext
                .Current
                .Resolve<IImportManagerAttributeParser>()
                .GetFTPSettings(importTemplate.FTPSettingsXML, out protocol, out hostname, out port, out username, out password, out passivemode);

            // Missing protocol or host adds a plain-text error and returns the empty list before
            // any connection.
            if (string.IsNullOrWhiteSpace(protocol))
            {
                errors.Add("Error. Can't read list of the files from the FTP. Empty parameter 'Protocol'.");
                return files;
            }

            if (string.IsNullOrWhiteSpace(hostname))
            {
                errors.Add("Error. Can't read list of the files from the FTP. Empty parameter 'Hostname'.");
                return files;
            }



            // Lowercased so the "sftp" and "ftps" comparisons below ignore how the setting was
            // typed.
            protocol = protocol.ToLower();

            //может быть указан последний символ /, его обрезаем
            if (hostname.EndsWith("/"))
                hostname = hostname.Substring(0, hostname.Length - 1);



            //если указан SFTP
            if (protocol == "sftp")
            {
                // Marks the start of the SFTP branch in the debug log.
                if (showDebugInfo)
                {
                    await zendatraLogger.LogMessageAsync($"FTPHelper.GetFiles (sftp)");
                }

                // The prefix is stripped case-insensitively here, and the host itself is not
                // lowercased, unlike in the other two methods.
                if (hostname.StartsWith("sftp://", StringComparison.OrdinalIgnoreCase))
                    hostname = hostname.Substring(7);

                //это папка из FTPSettings
                string folder = "";
                // Any path after the host acts as a default folder: "host.com/data" gives host
                // "host.com" and folder "/data".
                int i = hostname.IndexOf("/");
                if (i > 0)
                {
                    folder = hostname.Substring(i);
                    hostname = hostname.Substring(0, i);
                }

                string filemask = (importTemplate.FileMaskFTP ?? "").Trim();
                //если в имя файла согласно шаблону включена папка
                //обрезаем
                if (!string.IsNullOrEmpty(filemask))
                {
                    if (filemask.StartsWith("/"))
                        filemask = filemask.Substring(1);

                    if (filemask.EndsWith("/"))
                        filemask = filemask.Substring(0, filemask.Length - 1);

                    //если в файл согласно шаблону включена папка
                    if (filemask.Contains("/"))
                    {
                        // The leading slash has already been removed, so the last slash is
                        // normally past index 0. Only a mask starting with "//" leaves it at 0 and
                        // skips the split.
                        i = filemask.LastIndexOf("/");
                        if (i > 0)
                        {
                            folder = filemask.Substring(0, i);
                            filemask = filemask.Substring(i + 1);
                        }
                    }
                }


                //удаляем последний символ в пути до папки
                if(folder.EndsWith("/"))
                    folder = folder.Substring(0, folder.Length - 1);

                //если папка пустая, то FTP это заменит на корневую папку
                if (string.IsNullOrEmpty(folder))
                {
                    // An empty folder becomes ".", the session's current directory, because
                    // ListDirectory needs a path.
                    folder = ".";
                }
                else if (!folder.StartsWith("/"))
                {
                    // Relative folders are made absolute, so "in/daily" becomes "/in/daily".
                    folder = "/" + folder;
                }

                //читаем port
                int portSFTP = 0;
                // Same port rule as in CheckConnectionAsync: unparsable means 0.
                int.TryParse(port, out portSFTP);

                // With port 0 nothing is listed and no error is added, so the caller gets an empty
                // list and no explanation.
                if (portSFTP != 0)
                {
                    var sb = new StringBuilder();
                    if (showDebugInfo)
                    {
                        // The settings are buffered into sb and written as a single debug entry
                        // after the listing.
                        sb.AppendLine($"FTPHelper.GetFiles (sftp) hostname={hostname}, portSFTP={portSFTP}, folder={folder}, filemask={filemask}");
                    }

                    //создаем regex по маске
                    string rmask = string.IsNullOrWhiteSpace(filemask) ? "*.*" : filemask.Trim();
                    // Wildcards become a case-insensitive full-name regex: "*.csv" becomes
                    // "^.*\.csv$", and "data?.xml" becomes "^data.\.xml$". An empty mask falls
                    // back to "*.*", which becomes "^.*\..*$" and so requires at least one dot in
                    // the name.
                    Regex regex = new Regex("^" + Regex.Escape(rmask).Replace("\\*", ".*").Replace("\\?", ".") + "$", RegexOptions.IgnoreCase);

                    try
                    {
                        using (SftpClient sftp = new SftpClient(hostname, portSFTP, username, password))
                        {
                            //Connect and Enumerate Files
                            sftp.Connect();

                            // Directories are skipped, and the mask is tested against the bare
                            // Name. The full remote path is what gets added, which GetOneFileAsync
                            // then downloads as given. This branch has no ImportFileType filter.
                            foreach (var file in sftp.ListDirectory(folder, null))
                            {
                                if (!file.IsDirectory)
                                {
                                    if (showDebugInfo)
                                    {
                                        sb.AppendLine(" - " + file.FullName);
                                    }

                                    if (regex.IsMatch(file.Name))
                                    {
                                        files.Add(file.FullName);
                                    }                                    
                                }
                            }
                        }

                        // Written after the client is disposed. It lists every file seen,
                        // including those that did not match.
                        if (showDebugInfo)
                        {
                            await zendatraLogger.LogMessageAsync(sb.ToString());
                        }
                    }
                    catch (Exception exc)
                    {
                        // The error goes to the caller's list and to ILogger with the exception.
                        // Files matched before the failure stay in the returned list.
                        errors.Add(string.Format("Error. Can't read list of the files from the SFTP. Error='{0}'", exc.Message));

                        if (showDebugInfo)
                        {
                            await zendatraLogger.LogMessageAsync($"FTPHelper.GetFiles. (SFTP) Id={importTemplate.Id}, Error {exc.Message}");
                        }
                        await EngineContext.Current.Resolve<ILogger>().ErrorAsync(string.Format("Error. Can't read list of the files from the SFTP for importTemplate id={0}", importTemplate.Id), exc);
                    }
                }
            }
            else//если указан FTP или FTPS
            {
                // An empty port leaves FtpWebRequest to use its default.
                string s_port = string.IsNullOrWhiteSpace(port) ? "" : ":" + port;

                //из FileMaskFTP выделяем отдельно папки и файл или маску
                string folder = "";
                string filemask = "";
                MelveVo.Plugin.Feed.ImportManager.Helpers.FTPHelper.GetFolderAndFile(importTemplate.FileMaskFTP, out folder, out filemask);

                //пример: ftp://localhost:21/folder1                
                string proto = "ftp";//для прямого обращения к FTPS из FTPWebRequest передаём представляемся как FTP
                string ftppath = string.Format("{0}://{1}{2}{3}", proto, hostname, s_port, folder);//folder здесь вида /subfolder1/subfolder2

                if (showDebugInfo)
                {
                    await zendatraLogger.LogMessageAsync($"FTPHelper.GetFiles. ftppath={ftppath}");                    
                }


                try
                {
                    //Получение списка файлов
                    var ftpRequest = WebRequest.Create(new Uri(ftppath)) as FtpWebRequest;
                    // ListDirectory returns one entry per line. A line that carries a path is
                    // reduced to its name by GetFolderAndFile below.
                    ftpRequest.Method = WebRequestMethods.Ftp.ListDirectory;
                    ftpRequest.UseBinary = true;
                    // Passive or active mode comes from the settings, though FTPS overrides it
                    // below. KeepAlive leaves the control connection open after the response
                    // closes.
                    ftpRequest.UsePassive = passivemode;//активный и пассивный режим
                    ftpRequest.KeepAlive = true;
                    ftpRequest.Credentials = new NetworkCredential(username, password);

                    //for ftps
                    if (protocol == "ftps")
                    {
                        // The FTPS setup is the same as in CheckConnectionAsync, including the
                        // process-wide certificate callback.
                        ftpRequest.EnableSsl = true;
                        ftpRequest.UsePassive = true;

                        //проверить, что сертификат сервера не истёк, и прочее
                        if (protocol == "ftps")
                            ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, policyErrors) => policyErrors == SslPolicyErrors.None;
                    }


                    // for FTP
                    using var ftpResponse = (FtpWebResponse)await ftpRequest.GetResponseAsync();
                    using Stream responseStream = ftpResponse.GetResponseStream();
                    using StreamReader reader = new StreamReader(responseStream);//получаем список всех файлов в папке

                    //читаем файлы
                    var ftpfiles = new List<string>();
                    // The whole listing is read into memory before any filtering.
                    while (!reader.EndOfStream)
                    {
                        ftpfiles.Add(await reader.ReadLineAsync());
                    }
                    // The connection resources are closed as soon as the listing has been read,
                    // before the filtering and logging that follow.
                    reader.Close();
                    responseStream.Close();
                    ftpResponse.Close();


                    // Records the settings and the raw, unfiltered listing in one debug entry.
                    if (showDebugInfo)
                    {
                        var sb = new StringBuilder();
                        sb.AppendLine($"FTPHelper.GetFiles. (list of all files)");
                        sb.AppendLine(" settings:");
                        sb.AppendLine($"   protocol:{protocol}");
                        sb.AppendLine($"   hostname:{hostname}");
                        sb.AppendLine($"   port:{s_port}");
                        sb.AppendLine($"   passivemode:{passivemode}");
                        sb.AppendLine($"   folder:{folder}");
                        sb.AppendLine($"   filemask:{filemask}");
                        sb.AppendLine($"   ftppath={ftppath}, count={ftpfiles.Count()}");
                        foreach (var f in ftpfiles)
                        {                            
                            sb.AppendLine($"   ftpfile={f}");
                        }

                        await zendatraLogger.LogMessageAsync(sb.ToString());
                    }

                    //выбираем файлы по масе согласно настройкам
                    var asteriskfilemask = string.IsNullOrWhiteSpace(filemask) ? "*.*" : filemask.Trim();
                    // The same wildcard-to-regex conversion as the SFTP branch.
                    Regex regex = new Regex("^" + Regex.Escape(asteriskfilemask).Replace("\\*", ".*").Replace("\\?", ".") + "$", RegexOptions.IgnoreCase);
                    foreach (var f in ftpfiles)
                    {
                        //по настроить filemask проверяем ftppath
                        var ff = f.ToLower();

                        // The extension check runs on the lowercased entry. Each import type
                        // accepts its own extension or ".zip", and any ImportFileType not listed
                        // in the switch matches nothing, so the result stays empty.
                        bool isFileTypeMatch = false;
                        switch (importTemplate.ImportFileType)
                        {
                            case ImportFileType.CSV:
                                if (ff.EndsWith(".csv") || ff.EndsWith(".zip"))
                                    isFileTypeMatch = true;
                                break;
                            case ImportFileType.TXT:
                                if (ff.EndsWith(".txt") || ff.EndsWith(".zip"))
                                    isFileTypeMatch = true;
                                break;
                            case ImportFileType.XLSX:
                                if (ff.EndsWith(".xlsx") || ff.EndsWith(".zip"))
                                    isFileTypeMatch = true;
                                break;                            
                            case ImportFileType.XML:
                                if (ff.EndsWith(".xml") || ff.EndsWith(".zip"))
                                    isFileTypeMatch = true;
                                break;
                        }

                        if (isFileTypeMatch)
                        {
                            //из folder+filepath выделяем имя файла, проверяем по маске
                            GetFolderAndFile(f, out string _, out string file);

                            // A name passes on an exact case-insensitive match or through the
                            // wildcard regex. With type CSV and mask "*.csv", "in/Prices.CSV"
                            // reduces to "Prices.CSV" and is kept, while "archive.zip" passes the
                            // type check but fails the regex.
                            if (file.Equals(filemask, StringComparison.InvariantCultureIgnoreCase) || regex.IsMatch(file))
                            {
                                // Only the bare name is added. GetOneFileAsync rebuilds the folder
                                // from FileMaskFTP, so it reaches the same directory that was
                                // listed here.
                                files.Add(file);
                            }                                
                        }                        
                    }

                    if (showDebugInfo)
                    {
                        var sb = new StringBuilder();
                        // Logs the filtered names that the caller will receive.
                        sb.AppendLine($"FTPHelper.GetFiles. (list of all files after filtering) ftppath={ftppath}, count={files.Count()}");
                        foreach (var f in files)
                        {
                            sb.AppendLine($"   file={f}");
                        }

                        await zendatraLogger.LogMessageAsync(sb.ToString());
                    }
                }
                catch (WebException wexc)
                {
                    // The server status code, when there is one, goes into the plain-text error,
                    // and the full exception goes to ILogger.
                    FtpWebResponse response = wexc.Response as FtpWebResponse;
                    errors.Add(string.Format("Error. Can't read list of the files from the FTP. WebException '{0}', response.StatusCode='{1}'", wexc.Message, response?.StatusCode));

                    if (showDebugInfo)
                    {
                        await zendatraLogger.LogMessageAsync($"FTPHelper.GetFiles. Id={importTemplate.Id}, WebException={wexc.Message}, response.StatusCode={response?.StatusCode}");
                    }
                    await EngineContext.Current.Resolve<ILogger>().ErrorAsync(string.Format("Error. Can't read list of the files from the FTP for importTemplate id={0}", importTemplate.Id), wexc);
                }
                catch (Exception exc)
                {
                    // Non-web failures, such as a malformed URI, are reported the same way without
                    // a status code.
                    errors.Add(string.Format("Error. Can't read list of the files from the FTP. Error='{0}'", exc.Message));

                    if (showDebugInfo)
                    {
                        await zendatraLogger.LogMessageAsync($"FTPHelper.GetFiles. Id={importTemplate.Id}, Error {exc.Message}");
                    }
                    await EngineContext.Current.Resolve<ILogger>().ErrorAsync(string.Format("Error. Can't read list of the files from the FTP for importTemplate id={0}", importTemplate.Id), exc);
                }
            }


            // SFTP entries are full paths and FTP entries are bare names, as built above.
            return files;
        }





        // <summary>
        // Метод получает из FTP один файл согласно настройкам шаблона импорта и имени файла.
        // Возвращается bytes[] файла который загрузили с FTP.
        // Если что-то не так, то возвращается null.
        // </summary>        
        public static async Task<byte[]> GetOneFileAsync(ImportTemplate importTemplate, string file, List<string> errors)
        {
            //debug
            var importManagerSettings = EngineContext.Current.Resolve<ImportManagerSettings>();
            // The debug flag and logger are set up the same way as in GetFilesAsync.
            var showDebugInfo = importManagerSettings.showDebugInfo;
            ZENDATRALogger zendatraLogger = new ZENDATRALogger(showDebugInfo);

            if (showDebugInfo)
            {
                // The requested name is logged before it is validated.
                await zendatraLogger.LogMessageAsync($"FTPHelper.GetOneFile. importTemplate.Id={importTemplate.Id}, file={file}");
            }


            // Every error in this method is an HTML fragment with a red "Error" span, unlike
            // GetFilesAsync's plain-text messages.
            if (string.IsNullOrWhiteSpace(file))
            {
                errors.Add(" - <span style=\"color: red;\">Error</span> Can't read the file from FTP. Empty parameter 'file'.");
                return null;
            }



            // Stays null on every failure path, including an SFTP port of 0, which adds no error.
            byte[] result = null;

            //читаем данные из настроек ftp 
            string protocol = string.Empty;
            string hostname = string.Empty;
            string port = string.Empty;
            string username = string.Empty;
            string password = string.Empty;
            bool passivemode = false;
            EngineContext
                .Current
                .Resolve<IImportManagerAttributeParser>()
                .GetFTPSettings(importTemplate.FTPSettingsXML, out protocol, out hostname, out port, out username, out password, out passivemode);

            // Missing protocol or host returns null before any connection.
            if (string.IsNullOrWhiteSpace(protocol))
            {
                errors.Add($" - <span style=\"color: red;\">Error</span> Can't read the file '{file}' from the FTP. Empty parameter 'Protocol'.");
                return null;
            }

            if (string.IsNullOrWhiteSpace(hostname))
            {
                errors.Add($" - <span style=\"color: red;\">Error</span> Can't read the file '{file}' from the FTP. Empty parameter 'Hostname'.");
                return null;
            }



            // Lowercased so "SFTP" and "FTPS" still select the right branch.
            protocol = protocol.ToLower();

            //может быть указан последний символ /, его обрезаем
            if (hostname.EndsWith("/"))
                hostname = hostname.Substring(0, hostname.Length - 1);



            //если указан SFTP
            if (protocol == "sftp")
            {
                if (showDebugInfo)
                {
                    await zendatraLogger.LogMessageAsync($"FTPHelper.GetOneFile. (SFTP) file={file}");
                }

                // The host is lowercased and stripped of its scheme, as in CheckConnectionAsync.
                hostname = hostname.ToLower();

                if (hostname.StartsWith("sftp://"))
                    hostname = hostname.Substring(7);

                string folder = "";

                // The folder after the host, for example "/data/", is used only in the debug
                // message below. The download uses file as given, so for SFTP it must be the full
                // remote path from GetFilesAsync.
                int i = hostname.IndexOf("/");
                if (i > 0)
                {
                    folder = hostname.Substring(i) + "/";
                    hostname = hostname.Substring(0, i);
                }

                //читаем port
                int portSFTP = 0;
                // An unparsable port gives 0, which skips the download and leaves result null with
                // no error added.
                int.TryParse(port, out portSFTP);

                if (portSFTP != 0)
                {
                    if (showDebugInfo)
                    {
                        await zendatraLogger.LogMessageAsync($"FTPHelper.GetOneFile. (SFTP) file={file}, hostname={hostname}, port={portSFTP}, folder={folder}");
                    }

                    try
                    {
                        using (SftpClient sftp = new SftpClient(hostname, portSFTP, username, password))
                        {
                            sftp.Connect();

                            // The whole file is buffered in memory, and ToArray copies it into the
                            // returned array.
                            using (MemoryStream ms = new MemoryStream())
                            {
                                sftp.DownloadFile(file, ms);

                                result = ms.ToArray();
                            }

                            // Disconnects explicitly before the using block disposes the client.
                            sftp.Disconnect();
                        }
                    }
                    catch (Exception exc)
                    {
                        // Any SFTP failure leaves result null and adds an HTML error that names
                        // the file.
                        errors.Add(string.Format(" - <span style=\"color: red;\">Error</span> Can't read the file '{0}' from the SFTP. Error: {1}.", file, exc.Message));

                        if (showDebugInfo)
                        {
                            await zendatraLogger.LogMessageAsync($"FTPHelper.GetOneFile. (Error reading file from SFTP). Id={importTemplate.Id}, file={file}, Error {exc.Message}");
                        }
                        await EngineContext.Current.Resolve<ILogger>().ErrorAsync(string.Format("Error. Can't read the file '{0}' from the SFTP for importTemplate id={1}", file, importTemplate.Id), exc);
                    }
                }
            }
            else//если указан FTP или FTPS
            {
                // An empty port leaves FtpWebRequest to use its default.
                string s_port = string.IsNullOrWhiteSpace(port) ? "" : ":" + port;

                //из FileMaskFTP выделяем отдельно папки и файл или маску               
                GetFolderAndFile(importTemplate.FileMaskFTP, out string folder, out string _);

                //пример: ftp://localhost:21/folder1/file.txt                
                string proto = "ftp";//для прямого обращения к FTPS из FTPWebRequest передаём представляемся как FTP                
                string ftppath = $"{proto}://{hostname}{s_port}{folder}/{file}";//folder здесь вида /subfolder1/subfolder2

                if (showDebugInfo)
                {
                    await zendatraLogger.LogMessageAsync(string.Format("FTPHelper.GetOneFile. ftppath={0}", ftppath));
                }

                try
                {
                    var ftpRequest = WebRequest.Create(new Uri(ftppath)) as FtpWebRequest;
                    // Binary mode transfers the bytes unchanged, which zip and xlsx files need.
                    ftpRequest.Method = WebRequestMethods.Ftp.DownloadFile;
                    ftpRequest.UseBinary = true;
                    ftpRequest.UsePassive = passivemode;//активный и пассивный режим
                    ftpRequest.KeepAlive = true;
                    ftpRequest.Credentials = new NetworkCredential(username, password);
                    // NoCacheNoStore makes every call fetch the file from the server instead of
                    // from a cache.
                    ftpRequest.CachePolicy = new System.Net.Cache.RequestCachePolicy(System.Net.Cache.RequestCacheLevel.NoCacheNoStore);


                    //for ftps
                    if (protocol == "ftps")
                    {
                        // The FTPS setup is the same as in the other methods: TLS on, passive mode
                        // forced, and the static certificate callback replaced.
                        ftpRequest.EnableSsl = true;
                        ftpRequest.UsePassive = true;

                        //проверить, что сертификат сервера не истёк, и прочее
                        if (protocol == "ftps")
                            ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, policyErrors) => policyErrors == SslPolicyErrors.None;
                    }

                    // The response is awaited asynchronously, but the body is copied synchronously
                    // into memory.
                    using (FtpWebResponse response = (FtpWebResponse)await ftpRequest.GetResponseAsync())
                    {
                        using (var ms = new MemoryStream())
                        {
                            using (Stream responseStream = response.GetResponseStream())
                            {
                                responseStream.CopyTo(ms);
                            }

                            // Taken after the response stream has been disposed.
                            // MemoryStream.ToArray still returns the copied bytes.
                            result = ms.ToArray();
                        }
                    }
                }
                catch (WebException wexc)
                {
                    // An FTP error reply, such as a missing file, brings its status code into the
                    // HTML error.
                    FtpWebResponse response = wexc.Response as FtpWebResponse;
                    errors.Add($" - <span style=\"color: red;\">Error</span> Can't read the file '{file}' from the FTP. WebException {wexc.Message}, response.StatusCode={response?.StatusCode}.");

                    if (showDebugInfo)
                    {
                        await zendatraLogger.LogMessageAsync($"FTPHelper.GetOneFile. Id={importTemplate.Id}, file={file}, WebException {wexc.Message}, response.StatusCode={response?.StatusCode}");
                    }
                    await EngineContext.Current.Resolve<ILogger>().ErrorAsync(string.Format("Error. Can't read the file '{0}' from the FTP for importTemplate id={1}", file, importTemplate.Id), wexc);
                }
                catch (Exception exc)
                {
                    // Any other failure is reported without a status code, and result stays null.
                    errors.Add($" - <span style=\"color: red;\">Error</span> Can't read the file '{file}' from the FTP. Error: {exc.Message}.");

                    if(showDebugInfo)
                    {
                        await zendatraLogger.LogMessageAsync($"FTPHelper.GetOneFile. (Error reading file from FTP). Id={importTemplate.Id}, file={file}, Error {exc.Message}");
                    }
                    await EngineContext.Current.Resolve<ILogger>().ErrorAsync(string.Format("Error. Can't read the file '{0}' from the FTP for importTemplate id={1}", file, importTemplate.Id), exc);
                }
            }

            // Either the complete file contents or null. An empty array means the server sent an
            // empty file.
            return result;
        }
    }
}
