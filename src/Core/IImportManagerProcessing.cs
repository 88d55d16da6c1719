using System.Threading.Tasks;
using MelveVo.Plugin.Feed.ImportManager.Domain;

namespace MelveVo.Plugin.Feed.ImportManager.Core
{
    /// <summary>
    /// Represents an import processor (reads the template's files and imports their rows)
    /// </summary>
    public partial interface IImportManagerProcessing
    {
        /// <summary>
        /// Execute the import of the template
        /// </summary>
        /// <param name="importTemplate">Import template</param>
        /// <param name="fake">Trial run: read and report only, import nothing</param>
        /// <returns>A task that represents the asynchronous operation</returns>
        Task ExecuteImportAsync(ImportTemplate importTemplate, bool fake = false);
    }

    /// <summary>
    /// Represents the CSV/TXT import processor
    /// </summary>
    public partial interface IImportManagerProcessingCSV : IImportManagerProcessing
    {
    }

    /// <summary>
    /// Represents the XLSX import processor
    /// </summary>
    public partial interface IImportManagerProcessingXLSX : IImportManagerProcessing
    {
    }

    /// <summary>
    /// Represents the XML import processor
    /// </summary>
    public partial interface IImportManagerProcessingXML : IImportManagerProcessing
    {
    }
}
