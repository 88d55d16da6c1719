/*
 * Reads an XML file held in memory into row items. The source name mapped to the "Key" destination
 * is read as a slash-separated path: container elements, then the repeating product element, then
 * its id child. That path is split apart, the container part is walked down from the root, and
 * each product element with a non-empty id becomes one row item. The other mappings' source names
 * are cut to paths relative to the product element and resolved inside each product, adding one
 * value per matching element. No first-row validation or ReadOneRowItemAsync call takes place
 * here. ExecuteImportAsync forwards to the base import routine.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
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

    public class ImportManagerProcessingXML:ImportManagerProcessingAbstract,IImportManagerProcessingXML
    {
        public ImportManagerProcessingXML()
        {
        }

        protected override async Task<IList<RowItem>> CreatReadRowItemsAsync(ImportTemplate importTemplate, byte[] byteArray, string file,
            List<string> errors)
        {

            var rowItems = new List<RowItem>();
            if (importTemplate == null || byteArray == null) return rowItems;
            var debug = new StringBuilder();
            if (showDebugInfo)
            {
                debug.AppendLine($"ImportManagerProcessing.XML. importTemplate.Id={importTemplate.Id}, file={file}, byteArray.count()={byteArray.Count()}");
            }

            IList<ColumnMapping> colMappings = await PrepareColumnMappingsAsync(importTemplate, errors);
            if (!colMappings.Any()) 
            {
                if (showDebugInfo)
                {
                    debug.AppendLine($"Error. colMappings is empty.");
                    await LogMessageAsync(debug.ToString());
                }
                return rowItems;
            }
            // The path comes from the mapping whose ColumnDestinationId is exactly "Key". If there
            // is no such mapping, or its source name is blank, nothing is read.
            string key = colMappings.FirstOrDefault(c => c.ColumnDestinationId.Equals("Key"))?.ColumnSourceName;
            if (string.IsNullOrWhiteSpace(key))
            {
                if (showDebugInfo)
                {
                    debug.AppendLine($"Error. Key.ColumnSourceName is empty");
                    await LogMessageAsync(debug.ToString());
                }
                return rowItems;
            }
            if (showDebugInfo)
            {
                debug.AppendLine($"key={key}");
            }
            //count '/'
            var countSlash = key.Count(c => c == '/');
            // At least two slashes are needed so the path holds a product element and an id
            // element under a container. "items/item/sku" passes and "item/sku" does not.
            if (countSlash < 2)
            {
                if (showDebugInfo)
                {
                    debug.AppendLine($"Error. Wrong key={key}, count={countSlash}");
                    await LogMessageAsync(debug.ToString());
                }
                return rowItems;
            }

            //get idKey
            var idKey = key[(key.LastIndexOf('/') + 1)..];
            key = key[..key.LastIndexOf('/')];

            // lenToRemove is the length of the product path plus its trailing slash, 19 for
            // "catalog/items/item". This prefix is later removed from the source names.
            var lenToRemove = key.Length + 1;

            //get productKey
            var productKey = key[(key.LastIndexOf('/') + 1)..];
            key = key[..key.LastIndexOf('/')];
            var elements = key.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            debug.AppendLine($"xml idKey={idKey}, productKey={productKey}");
            //update colMappings
            if (!string.IsNullOrWhiteSpace(key))
            {
                foreach (var c in colMappings)
                {
                    if (c.ColumnSourceName.Length > lenToRemove)
                    {
                        c.ColumnSourceName = c.ColumnSourceName[lenToRemove..];
                    }
                }
            }

            if (showDebugInfo)
            {
                foreach (var c in colMappings)
                {
                    debug.AppendLine($"ColumnSourceName={c.ColumnSourceName}");
                }

            }
            try
            {
                using var stream = new MemoryStream(byteArray);
               if (showDebugInfo)
               {
                   debug.AppendLine("  - MemoryStream was created");
               }
                var doc = XElement.Load(stream);
                // A container name is followed only if the current element has a child with that
                // name. XElement.Load returns the root, so a segment naming the root itself is
                // stepped over rather than failing. For example, "catalog" under a root named
                // catalog is skipped, and "items" is then looked up under it.
                foreach (var e in elements)
                {
                    if (doc.Elements(e).Any())
                    {
                        doc = doc.Element(e);
                    }
                }

                if (showDebugInfo)
                {
                    debug.AppendLine($"  - productKey={productKey}, count of '{productKey}' ={doc.Elements(productKey).Count()}");
                }
                var rowNumber = 0;
                // Only direct children named productKey of the reached element become rows.
                // rowNumber counts them, including the ones skipped below.
                foreach (var xmlelement in doc.Elements(productKey))
                {
                    rowNumber++;
                    // A product with a missing or blank id element is dropped without any error
                    // entry.
                    var keyValue = xmlelement.Element(idKey)?.Value;
                    if (string.IsNullOrWhiteSpace(keyValue))
                        continue;
                    var rowItem = new RowItem()
                    {
                        Key = keyValue
                    };
                    
                    foreach (var c in colMappings)
                    {
                        var node_path = c.ColumnSourceName;
                        var xelement = xmlelement;
                        if (string.IsNullOrWhiteSpace(node_path))
                        {
                            continue;
                        }

                        // A relative path with slashes is walked one child at a time from the
                        // product element, taking the first match at each step. A missing step
                        // leaves xelement null. For example, "price/value" goes into the product's
                        // first price child and looks for value there.
                        if (node_path.Contains("/"))
                        {
                            var parts = node_path.Substring(0, node_path.LastIndexOf('/'));
                            node_path = node_path.Substring(node_path.LastIndexOf('/') + 1);
                            elements = parts.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                            foreach (var e in elements)
                            {
                                xelement = xelement?.Element(e);
                            }
                        }
                        // A missing element skips only this mapping. The message goes to the log,
                        // not to errors.
                        if (xelement == null || !xelement.Elements(node_path).Any())
                        {
                            if(showDebugInfo)
                                await LogMessageAsync($"Error. XML doesn't have element '{node_path}' for Id='{rowItem.Key}', importTemplate.Id={importTemplate.Id}, file={file}");
                            continue;
                        }
                        // Each matching sibling adds its own value under the same destination, so
                        // three "image" children give three NewValues. The Key mapping, cut down
                        // to the id element's name, also adds the id as a value.
                        foreach(var e in xelement.Elements(node_path))
                        {
                            rowItem.NewValues.Add(new RowItem.NewValue()
                            {
                                DestinationId = c.ColumnDestinationId,
                                Value = e.Value
                            });

                        }

                    }

                    // The item is added even when no mapping matched, as long as its key was
                    // found.
                    rowItems.Add(rowItem);

                }
              
            }
            catch (Exception exc)
            {
                if (showDebugInfo)
                {
                    debug.AppendLine($"  - error={exc.Message}");
                }

                // Items built before the exception are still returned along with the error entry.
                errors.Add($"Error. Can't read XML file '{file}'. Error: {exc.Message}");
                //logger error
                var logger = EngineContext.Current.Resolve<ILogger>();
                await logger.ErrorAsync(
                    $"Error. Can't read XML file '{file}' for importTemplate id={importTemplate.Id}", exc);
            }

            if (showDebugInfo)
            {
                debug.AppendLine($"  rowItems.Count={rowItems.Count()}");
                 await LogMessageAsync(debug.ToString());
            }

            return rowItems;
        }//end of CreateReadRowItemsAsync

        public async Task ExecuteImportAsync(ImportTemplate importTemplate, bool fake = false)
        {
            await ExecuteImportBaseAsync(importTemplate, fake);
           
        }
    }
