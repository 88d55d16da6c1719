/*
 * Builds and inserts a Download from two values of an import row. The value under the destination
 * id `pattern` is either an http(s) address fetched with HttpClient or a local file path read from
 * disk. The value under `pattern` + "URL" becomes an external download link. The result pairs the
 * inserted download, or null, with an HTML error fragment for the import report.
 */
using Microsoft.Extensions.Configuration;
using Nop.Services.Customers;
using System.Net.Http;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Media;
using Nop.Core.Http;
using Nop.Core.Infrastructure;
using Nop.Services.Logging;
using Nop.Services.Media;
using System;
using System.Linq;
using System.Threading.Tasks;
using Nop.Core.Configuration;
using Nop.Services.Configuration;
using MelveVo.Plugin.Feed.ImportManager.Domain;
using Nop.Services.Security;
using Nop.Core.Infrastructure.Mapper;

namespace MelveVo.Plugin.Feed.ImportManager.Extentions
{
    /// <summary>
    /// Extentions methodss for DownloadService
    /// </summary>
    public static class DownloadServiceExtentions
    {
        /// <summary>
        /// Inserts download object from URL
        /// </summary>
        /// <param name="downloadService">Download service</param>
        /// <param name="row">Row item</param>
        /// <param name="pattern">Download destination identifier</param>
        /// <returns>Inserted download</returns>
        public static async Task<(Download, string)> InsertDownloadUrlAsync(this IDownloadService downloadService, RowItem row, string pattern)
        {
            var fileProvider = EngineContext.Current.Resolve<Nop.Core.Infrastructure.INopFileProvider>();
            // Stays empty on every path except a failed read, so callers can append it to report
            // lines unchanged.
            string errorMessage = "";

            // Exact, case-sensitive match on DestinationId; when several values match, the first
            // one wins.
            var downloadKey = row.NewValues.FirstOrDefault(p => p.DestinationId.Equals(pattern));
            // For example, pattern "Manual" looks up the value whose DestinationId is "ManualURL".
            var downloadKeyURL = row.NewValues.FirstOrDefault(p => p.DestinationId.Equals($"{pattern}URL"));

            // If both values are missing or blank, nothing is inserted and the result is (null,
            // "").
            if ((downloadKey == null || string.IsNullOrWhiteSpace(downloadKey.Value)) &&
               (downloadKeyURL == null || string.IsNullOrWhiteSpace(downloadKeyURL.Value)))
            {
                return (null, errorMessage);
            }
 
            // Both stay unset when only the URL value is given; the block that reads them is
            // guarded by the same condition.
            var fileBinary = (byte[])null;
            var fileName = "";

            if (downloadKey != null && !string.IsNullOrWhiteSpace(downloadKey.Value))
            {
                var httpClient = EngineContext.Current.Resolve<IHttpClientFactory>().CreateClient(NopHttpDefaults.DefaultHttpClient);
                
              
                {
                    try
                    {
                        if (downloadKey.Value.IsUrl())
                        {
                            using (var response = await httpClient.GetAsync(downloadKey.Value))
                            {
                                // A non-success status throws here and is handled by the catch
                                // below, which returns null.
                                response.EnsureSuccessStatusCode();
                                using var content = response.Content;
                                fileBinary = await content.ReadAsByteArrayAsync();
                                // If the header has several values, they are joined with ";" so
                                // the filename search below sees all of them.
                                string ContentDisposition = response.Content.Headers.TryGetValues("Content-Disposition", out var contentDispositionValues) ? string.Join(";", contentDispositionValues) : string.Empty;
                                // Example: `attachment; filename="guide.pdf"; size=9` yields
                                // `"guide.pdf"; size=9` after "filename=", then `"guide.pdf"`
                                // after the split, then guide.pdf once quotes are removed. Without
                                // that header, the name is taken from the URL.
                                fileName = string.IsNullOrEmpty(ContentDisposition) || !ContentDisposition.Contains("filename=") ? fileProvider.GetFileName(new Uri(downloadKey.Value).AbsoluteUri) : ContentDisposition.Substring(ContentDisposition.IndexOf("filename=")+9).Split(';')[0].Trim().Replace("\"", "");                               

                            }
                        }
                        else
                        {
                            // A missing file produces an error fragment and no download is
                            // inserted.
                            if (!fileProvider.FileExists(downloadKey.Value))
                            {
                                errorMessage += string.Format(" - <span style=\"color: red;\">Error</span> The file '{0}' doesn't exist.", downloadKey.Value);
                                return (null, errorMessage);
                            }
                            fileBinary = await fileProvider.ReadAllBytesAsync(downloadKey.Value);
                            // Reduces a path to its bare file name, for example a path ending in
                            // docs/guide.pdf gives guide.pdf.
                            fileName = $"{fileProvider.GetFileNameWithoutExtension(downloadKey.Value)}{fileProvider.GetFileExtension(downloadKey.Value)}";
                        };
                    }
                    catch (Exception ex)
                    {
                        // Uses assignment, not append, so the fragment holds only this failure. It
                        // covers both HTTP and file read errors.
                        errorMessage = string.Format(" - <span style=\"color: red;\">Error</span> Can't read picture '{0}'. Error '{1}'.", downloadKey.Value, ex.Message);
                        await EngineContext.Current.Resolve<ILogger>().ErrorAsync(string.Format("Error. Can't read the picture '{0}' from the folder.", downloadKey.Value), ex);
                        return (null, errorMessage);
                    }
                }
            }

            // Defaults describe a download with no binary and no external link. The blocks below
            // fill in whichever of the two values was given.
            var download = new Download
            {
                DownloadGuid = Guid.NewGuid(),
                UseDownloadUrl = false,
                DownloadUrl = string.Empty,
                IsNew = true
            };

            if (downloadKey != null && !string.IsNullOrWhiteSpace(downloadKey.Value))
            {
                 // The extension is kept separately from the name, so "guide.pdf" is stored as
                 // Filename "guide" and Extension ".pdf". The extension also picks the MIME type.
                 var fileExtension = fileProvider.GetFileExtension(fileName);
                 var mimeType = ApacheMimeTypes.GetMimeType(fileExtension);
                 download.DownloadBinary = fileBinary;
                 download.ContentType = mimeType;
                 download.Filename = fileProvider.GetFileNameWithoutExtension(fileName);
                 download.Extension = fileExtension;
            }

            // When both values are present, the binary is stored and UseDownloadUrl is also set,
            // so the record carries both.
            if (downloadKeyURL != null && !string.IsNullOrWhiteSpace(downloadKeyURL.Value))
            {
                download.UseDownloadUrl = true;
                download.DownloadUrl = downloadKeyURL.Value;
            } 

            // Reached only when at least one value was usable, so errorMessage is empty on this
            // path.
            await downloadService.InsertDownloadAsync(download);

            return (download, errorMessage);
        }
    }


}
