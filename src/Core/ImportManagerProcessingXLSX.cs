/*
 * Reads the first worksheet of an XLSX workbook held in memory and turns its rows into row items
 * for an import template. Each sheet row becomes a list of cell texts that covers the sheet's used
 * column range. These lists go through the same steps as CSV rows: the first is validated against
 * the column mappings and may be skipped as a header, and each list is passed to
 * ReadOneRowItemAsync. Errors go into the shared errors list and the logger. ExecuteImportAsync
 * just forwards to the base import routine.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using ClosedXML.Excel;
using MelveVo.Plugin.Feed.ImportManager.Domain;
using MelveVo.Plugin.Feed.ImportManager.Services.Helpers;
using Nop.Core;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Common;
using Nop.Core.Infrastructure;
using Nop.Services.Localization;
using Nop.Services.Logging;
using Nop.Services.Media;

namespace MelveVo.Plugin.Feed.ImportManager.Core;

    public class ImportManagerProcessingXLSX:ImportManagerProcessingAbstract,IImportManagerProcessingXLSX
    {


        protected override async Task<IList<RowItem>> CreatReadRowItemsAsync(ImportTemplate importTemplate, byte[] byteArray, string file,
            List<string> errors)
        {

            var rowItems = new List<RowItem>();
            if (importTemplate == null || byteArray == null) return rowItems;
            var debug = new StringBuilder();
            if (showDebugInfo)
            {
                debug.AppendLine($"ImportManagerProcessing.XLSX. importTemplate.Id={importTemplate.Id}, file={file}, byteArray.count()={byteArray.Count()}");
            }

            IList<ColumnMapping> colMappings = await PrepareColumnMappingsAsync(importTemplate, errors);
            // No mappings means nothing can be read, so the empty list is returned before the
            // workbook is opened.
            if (!colMappings.Any()) return rowItems;
            try
            {
                using var stream = new MemoryStream(byteArray);
                debug.AppendLine("  - MemoryStream was created");
                using var workbook = new XLWorkbook(stream);
                debug.AppendLine("  - step 1");
                // Only the first worksheet is read. Any further sheets in the workbook are
                // ignored.
                var worksheet = workbook.Worksheets.FirstOrDefault();
                if (worksheet == null)
                    throw new NopException("No worksheet found");
                // rows
                var rowNumber = 0;
                // The loop runs from the first used row to the last used row, so leading blank
                // rows are skipped. Blank rows between used rows still produce a list.
                for (var r = worksheet.FirstRowUsed().RowNumber(); r <= worksheet.LastRowUsed().RowNumber(); r++)
                {
                    var rows = new List<string>();
                    // Columns run from the first to the last used column of the whole sheet, so
                    // every list has the same width. For example, used columns B to E give four
                    // entries per row, with column B at index 0.
                    for (var c = worksheet.FirstColumnUsed().ColumnNumber();
                         c <= worksheet.LastColumnUsed().ColumnNumber();
                         c++)
                        if (worksheet.Row(r).Cell(c).Value != null)
                            rows.Add(worksheet.Row(r).Cell(c).Value.ToString());
                        else
                            rows.Add("");
                    // rowNumber counts lists produced, not sheet row numbers. If the data starts
                    // on sheet row 3, that row is rowNumber 1 and is the one that gets validated.
                    rowNumber++;
                    if (showDebugInfo)
                    {
                        debug.AppendLine($"  - rowNumber={rowNumber}");
                    }
                    //validate
                    if (rowNumber == 1)
                    {
                        // If the first-row check fails, the whole sheet is dropped and an empty
                        // list is returned.
                        if (!await ValidateFirstRowFromListAsync(importTemplate, rows, colMappings, file, errors))
                        {
                            return rowItems;
                        }
                        if (importTemplate.SkipFirstLine)
                            continue;
                    }
                    var rowItem = await ReadOneRowItemAsync(importTemplate, rowNumber, rows, colMappings, file, errors);
                    if (rowItem != null)
                    {
                        rowItems.Add(rowItem);
                    }
                }
            }
            catch (Exception exc)
            {
                if (showDebugInfo)
                {
                    debug.AppendLine($"  - error={exc.Message}");
                }

                // Items read before the exception are still returned along with the error entry.
                errors.Add($"Error. Can't read XLSX file '{file}'. Error: {exc.Message}");
                //logger error
                var logger = EngineContext.Current.Resolve<ILogger>();
                await logger.ErrorAsync(
                    $"Error. Can't read XLSX file '{file}' for importTemplate id={importTemplate.Id}", exc);
            }

            if (showDebugInfo)
            {
                await LogMessageAsync(debug.ToString());
            }

            return rowItems;
        }//end of CreateReadRowItemsAsync

        public async Task ExecuteImportAsync(ImportTemplate importTemplate, bool fake = false)
        {
            await ExecuteImportBaseAsync(importTemplate, fake);
           
        }
    }
