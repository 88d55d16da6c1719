/*
 * Turns a CSV or TXT file held in memory into row items for an import template, using the
 * template's column delimiter and field enclosure. CreatReadRowItemsAsync gets the column
 * mappings, checks the first row against them, then passes each later row to ReadOneRowItemAsync
 * and keeps the non-null results. Failures are added to the shared errors list rather than thrown.
 * Debug text is collected in one buffer and logged once when showDebugInfo is on.
 * ExecuteImportAsync only forwards to the base import routine.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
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

    public class ImportManagerProcessingCSV:ImportManagerProcessingAbstract,IImportManagerProcessingCSV
    {
        protected override async Task<IList<RowItem>> CreatReadRowItemsAsync(ImportTemplate importTemplate, byte[] byteArray, string file,
            List<string> errors)
        {

            var rowItems = new List<RowItem>();
            // A null template or byte array gives an empty list, and nothing is added to errors.
            if (importTemplate == null || byteArray == null) return rowItems;
            var debug = new StringBuilder();
            if (showDebugInfo)
            {
                debug.AppendLine($"ImportManagerProcessing.CSV. importTemplate.Id={importTemplate.Id}, file={file}");
            }

            IList<ColumnMapping> colMappings = await PrepareColumnMappingsAsync(importTemplate, errors);
            // No row can be read without at least one mapping, so the file is dropped before it is
            // parsed.
            if (!colMappings.Any())
            {
                if (showDebugInfo)
                {
                    await LogMessageAsync(debug.ToString());
                }
                return rowItems;
            }
            try
            {
                using var stream = new MemoryStream(byteArray);
                debug.AppendLine("  - MemoryStream was created");
                using var reader = new CsvFileReader(stream, importTemplate.ColumnDelimiter, importTemplate.FieldEnclosure);

                var row = new CsvRow();
                var rowNumber = 0;
                // The same CsvRow instance is passed to every read, so each pass takes a ToList
                // copy of its fields. rowNumber counts the rows read, starting at 1.
                while (await reader.ReadRowAsync(row))
                {
                    rowNumber++;
                    if (showDebugInfo)
                    {
                        debug.AppendLine($"  - rowNumber={rowNumber}, rows={string.Join(", ", row)}");
                    }
                    // validate
                    if (rowNumber == 1)
                    {
                        // If the first row fails validation, the whole file is dropped: an empty
                        // list is returned and later rows are never read.
                        if (!await ValidateFirstRowFromListAsync(importTemplate, row.ToList(), colMappings, file, errors))
                        {
                            if (showDebugInfo)
                            {
                                debug.AppendLine($"  - errors (validation)={string.Join(", ", errors)}");
                                await LogMessageAsync(debug.ToString());
                            }
                            return rowItems;
                        }
                        // With SkipFirstLine set, the validated row is treated as a header and
                        // produces no item. Otherwise it is also read as data.
                        if (importTemplate.SkipFirstLine)
                            continue;
                    }

                    var rowItem = await ReadOneRowItemAsync(importTemplate, rowNumber, row.ToList(), colMappings, file, errors);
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
                // Row items collected before the exception are kept and returned, so a file that
                // breaks part way gives a partial result plus an error entry.
                errors.Add($"Error. Can't read CSV/TXT file '{file}'. Error: {exc.Message}");
                //logger error
                var logger = EngineContext.Current.Resolve<ILogger>();
                await logger.ErrorAsync(
                    $"Error. Can't read CSV file '{file}' for importTemplate id={importTemplate.Id}", exc);
            }

            if (showDebugInfo)
            {
                await LogMessageAsync(debug.ToString());
            }

            return rowItems;
        }


        public async Task ExecuteImportAsync(ImportTemplate importTemplate, bool fake = false)
        {
            await base.ExecuteImportBaseAsync(importTemplate, fake);
        }
    }
