/*
 * Resolves a file extension to a MIME type from a fixed table and returns application/octet-stream
 * for anything blank or unknown. GetMimeType trims its input and adds a missing leading dot before
 * the lookup, so "pdf", " .PDF " and ".pdf" all give application/pdf.
 */
using System;
using System.Collections.Generic;

namespace MelveVo.Plugin.Feed.ImportManager.Extentions
{
    /// <summary>
    /// Maps file extensions to MIME types (the common part of Apache's mime.types)
    /// </summary>
    public static class ApacheMimeTypes
    {
        #region Fields

        /// <summary>
        /// Keys compare with OrdinalIgnoreCase, so ".JPG" matches ".jpg". Keys must include the
        /// leading dot, and a repeated key in this indexer initializer overwrites the earlier value
        /// instead of throwing.
        /// </summary>
        private static readonly IDictionary<string, string> _mimeTypes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            [".7z"] = "application/x-7z-compressed",
            [".avi"] = "video/x-msvideo",
            [".bmp"] = "image/bmp",
            [".csv"] = "text/csv",
            [".doc"] = "application/msword",
            [".docx"] = "application/vnd.openxmlformats-officedocument.wordprocessingml.document",
            [".epub"] = "application/epub+zip",
            [".gif"] = "image/gif",
            [".gz"] = "application/gzip",
            [".htm"] = "text/html",
            [".html"] = "text/html",
            [".jpeg"] = "image/jpeg",
            [".jpg"] = "image/jpeg",
            [".json"] = "application/json",
            [".mp3"] = "audio/mpeg",
            [".mp4"] = "video/mp4",
            [".mpeg"] = "video/mpeg",
            [".odt"] = "application/vnd.oasis.opendocument.text",
            [".ods"] = "application/vnd.oasis.opendocument.spreadsheet",
            [".pdf"] = "application/pdf",
            [".png"] = "image/png",
            [".ppt"] = "application/vnd.ms-powerpoint",
            [".pptx"] = "application/vnd.openxmlformats-officedocument.presentationml.presentation",
            [".rar"] = "application/vnd.rar",
            [".rtf"] = "application/rtf",
            [".svg"] = "image/svg+xml",
            [".tar"] = "application/x-tar",
            [".tif"] = "image/tiff",
            [".tiff"] = "image/tiff",
            [".txt"] = "text/plain",
            [".wav"] = "audio/wav",
            [".webp"] = "image/webp",
            [".xls"] = "application/vnd.ms-excel",
            [".xlsx"] = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet",
            [".xml"] = "application/xml",
            [".zip"] = "application/zip"
        };

        #endregion

        #region Methods

        /// <summary>
        /// Gets the MIME type of a file extension
        /// </summary>
        /// <param name="extension">File extension with the leading dot, e.g. ".pdf"</param>
        /// <returns>MIME type; application/octet-stream when unknown</returns>
        public static string GetMimeType(string extension)
        {
            // Null, empty and whitespace-only input skips the lookup.
            if (string.IsNullOrWhiteSpace(extension))
                return "application/octet-stream";

            extension = extension.Trim();
            // Only a missing dot is added. A whole file name such as "photo.png" becomes
            // ".photo.png" and is unknown, and so is ".tar.gz", because each key holds a single
            // extension.
            if (!extension.StartsWith('.'))
                extension = "." + extension;

            // A failed lookup is not an error: an unknown extension yields the generic binary
            // type.
            return _mimeTypes.TryGetValue(extension, out var mimeType) ? mimeType : "application/octet-stream";
        }

        #endregion
    }
}
