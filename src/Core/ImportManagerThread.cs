/*
 * Starts imports of import templates, either on a schedule or on demand. UploadAllTemplatesAsync
 * reads a cached list of scheduler-enabled templates and keeps those whose day and time settings
 * match the current UTC time. It passes each of those that is not already running to RunAsync.
 * RunAsync does not import in-process; it posts the template id, a fake flag and a per-instance
 * random key to the store's run-task URL. ImportImportTemplateAsync does the import by choosing a
 * CSV, XLSX or XML processor. While that runs, the template sits in a shared concurrent task map
 * that IsRunning reads to skip duplicate starts.
 */
namespace MelveVo.Plugin.Feed.ImportManager.Core
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Net.Http;
    using System.Security.Cryptography;
    using System.Text;
    using System.Threading.Tasks;
    using MelveVo.Plugin.Feed.ImportManager.Domain;
    using MelveVo.Plugin.Feed.ImportManager.Infrastructure.Cache;
    using MelveVo.Plugin.Feed.ImportManager.Logger;
    using MelveVo.Plugin.Feed.ImportManager.Services;
    using Microsoft.Extensions.DependencyInjection;
    using Nop.Core;
    using Nop.Core.Caching;
    using Nop.Core.Infrastructure;
    using Nop.Services.Logging;

    /// <summary>
    /// ImportManagerThread
    /// </summary>
    public class ImportManagerThread : IImportManagerThread
    {
        private bool m_UseLoadBalancer;
        private bool m_showDebugInfo;
        private readonly ZENDATRALogger m_Logger;
        /// <summary>
        /// Keyed by template id. Entries are added only by ImportImportTemplateAsync and removed in
        /// its finally block, so an entry exists while that template is being imported.
        /// </summary>
        private ConcurrentDictionary<int, ImportTemplateTask> m_Tasks;
        /// <summary>
        /// Built from 32 random bytes as 64 hex characters, once for each instance. RunAsync sends
        /// it with every run-task request, and IsTaskKey checks incoming keys against it.
        /// </summary>
        private readonly string m_TaskKey = Convert.ToHexString(RandomNumberGenerator.GetBytes(32));

        /// <summary>
        /// Ctor
        /// </summary>
        public ImportManagerThread()
        {
            // Settings are copied once here, so a later change to the debug or load-balancer flags
            // reaches only a newly created instance.
            var importManagerSettings = EngineContext.Current.Resolve<ImportManagerSettings>();
            this.m_showDebugInfo = importManagerSettings.showDebugInfo;
            this.m_UseLoadBalancer = importManagerSettings.UseLoadBalancer;

            this.m_Logger = new ZENDATRALogger(this.m_showDebugInfo);
            this.m_Tasks = new ConcurrentDictionary<int, ImportTemplateTask>();
        }

        /// <summary>
        /// Writes only when debug info is enabled, so callers can log freely without checking the
        /// flag.
        /// </summary>
        private async Task LogDebugAsync(string msg)
        {
            if (this.m_showDebugInfo)
            {
                await this.m_Logger.LogMessageAsync(msg);
            }
        }

        /// <summary>
        /// Returns the current store's URL, or an empty string when none is set. When the store has
        /// SSL enabled, an http URL is switched to https.
        /// </summary>
        private async Task<string> GetStoreURLAsync()
        {
            var storeContext = EngineContext.Current.Resolve<IStoreContext>();

            // Get the current store.
            var store = await storeContext.GetCurrentStoreAsync();

            var url = store.Url;

            if (string.IsNullOrWhiteSpace(url))
            {
                return "";
            }

            // Change http to https if it is enabled.
            if (store.SslEnabled && !url.StartsWith("https://"))
            {
                url = url.Replace("http://", "https://");
            }

            return url;
        }

        /// <summary>
        /// Decides whether a cached template's schedule covers the current UTC moment. Both the
        /// week day and one of the listed times must match.
        /// </summary>
        private async Task<bool> VerifySheduleSettingActive(ImportTemplateCached feed)
        {
            if (feed == null)
            {
                return false;
            }

            var currentDateTime = DateTime.UtcNow;
            var dayweeks = new List<string>();
            var times = new List<string>();

            // Get  shedule settings list.
            var importManagerAttributeParser = EngineContext.Current.Resolve<IImportManagerAttributeParser>();
            importManagerAttributeParser.GetSheduleSettings(feed.SheduleSettingsXML, out dayweeks, out times);

            if (this.m_showDebugInfo)
            {
                var sb = new StringBuilder();
                sb.AppendLine($"VerifySheduleSetting. feed.Id={feed.Id}");
                sb.AppendLine("    dayweeks=" + string.Join(",", dayweeks));
                sb.AppendLine("    times=" + string.Join(",", times));
                sb.AppendLine("    current dayweek=" + ((int)currentDateTime.DayOfWeek).ToString());
                sb.AppendLine($"         current (UTC) hour={currentDateTime.Hour}, minute={currentDateTime.Minute}");
                await this.LogDebugAsync(sb.ToString());
            }

            // A schedule with no days or no times is never active.
            if ((!dayweeks.Any()) || (!times.Any()))
            {
                return false;
            }

            // Check week day.
            var dayOfWeek = ((int)currentDateTime.DayOfWeek).ToString();

            if (!dayweeks.Any(d => d.Equals(dayOfWeek)))
            {
                return false;
            }

            foreach (var item in times)
            {
                var hour = 0;
                var minute = 0;
                // Each time entry is read as two hour digits at index 0 and two minute digits at
                // index 3, as in "14:30". Entries whose digits do not parse are skipped.
                if (int.TryParse(item.Substring(0, 2), out hour) && int.TryParse(item.Substring(3, 2), out minute))
                {
                    if (this.m_showDebugInfo)
                    {
                        await this.LogDebugAsync($"         hour={hour}, minute={minute}");
                    }

                    // Check time.
                    if (hour == currentDateTime.Hour && (minute != 0 || currentDateTime.Minute < 30) && (minute != 30 || currentDateTime.Minute >= 30))
                    {
                        // A match needs the same hour, and the minute splits that hour into
                        // halves. For example, "14:00" matches from 14:00 to 14:29 UTC, "14:30"
                        // matches from 14:30 to 14:59, and "14:15" matches the whole 14th hour.
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// The store URL is joined with no separator, so it is expected to end with a slash.
        /// </summary>
        private async Task<string> GetImportTemplateTaskURLAsync()
        {
            return $"{await this.GetStoreURLAsync()}importmanagertask/runtask";
        }

        /// <summary>
        /// UploadAllTemplatesAsync
        /// </summary>
        public virtual async Task UploadAllTemplatesAsync()
        {
            var sb = new StringBuilder();

            sb.AppendLine("UploadAllTemplates.");

            // get cached data
            var cacheManager = EngineContext.Current.Resolve<IStaticCacheManager>();
            // The template list is cached under the plugin's shared key. Until that cache entry is
            // cleared, changes to templates are not seen here.
            var key = cacheManager.PrepareKeyForDefaultCache(ModelCacheEventConsumer.ImportManagerAll_CacheKey);

            var cacheFeeds = await cacheManager.GetAsync(key, async () =>
            {
                var importManagerService = EngineContext.Current.Resolve<IImportManagerService>();

                // Only templates with EnableScheduler set are cached. Each cached copy holds just
                // the id, backup and schedule fields.
                var list = (await importManagerService.GetAllImportTemplatesAsync()).Where(t => t.EnableScheduler);

                var feeds = new List<ImportTemplateCached>();

                foreach (var feed in list)
                {
                    feeds.Add(new ImportTemplateCached()
                    {
                        Id = feed.Id,

                        EnableBackUp = feed.EnableBackUp,
                        BackupFolder = feed.BackupFolder,
                        EnableScheduler = feed.EnableScheduler,
                        SheduleSettingsXML = feed.SheduleSettingsXML,
                    });
                }

                return feeds;
            });

            // With no scheduler-enabled templates there is nothing to check or log.
            if (!cacheFeeds.Any())
            {
                return;
            }

            // Get import Templates.
            var importTemplates = new List<ImportTemplate>();

            foreach (var feed in cacheFeeds)
            {
                // Check shedule seetings

                if (await this.VerifySheduleSettingActive(feed))
                {
                    // Try get import Templates

                    var feedSerching = await EngineContext.Current.Resolve<IImportManagerService>().GetImportTemplateByIdAsync(feed.Id);

                    // The full template is reloaded by id because the cached copy lacks the import
                    // fields. A template that can no longer be found is skipped.
                    if (feedSerching != null)
                    {
                        importTemplates.Add(feedSerching);

                        sb.AppendLine($"       (Scheduler) Try to run. feed.Id={feedSerching.Id}, Name={feedSerching.Name}");
                    }
                }
                else
                {
                    sb.AppendLine($"       (Scheduler) Ignored. feed.Id={feed.Id}");
                }
            }

            if (this.m_showDebugInfo)
            {
                await this.LogDebugAsync(sb.ToString());
            }

            // Templates are started one after another, each awaited. RunAsync repeats the
            // IsRunning check.
            foreach (var item in importTemplates)
            {
                if (!IsRunning(item))
                {
                    await this.RunAsync(item, false);
                }
            }
        }

        /// <summary>
        /// ImportImportTemplateAsync
        /// </summary>
        /// <param name="importTemplate">Selected import template for import</param>
        public virtual async Task ImportImportTemplateAsync(ImportTemplate importTemplate, bool fake = false)
        {
            // A null template or one with a blank Name is ignored, and no task entry is created
            // for it.
            if (importTemplate != null && !string.IsNullOrWhiteSpace(importTemplate.Name))
            {
                if (this.m_showDebugInfo)
                {
                    await this.LogDebugAsync($"Start import. ImportImportTemplate. Id={importTemplate.Id}, Name={importTemplate.Name}");
                }

                var t = new ImportTemplateTask()
                {
                    IsRunning = true,
                    StartTimeUtc = DateTime.UtcNow,
                };

                // AddOrUpdate replaces any existing entry for the same id. This method does not
                // check IsRunning itself; callers such as RunAsync do.
                this.m_Tasks.AddOrUpdate(importTemplate.Id, t, (key, oldValue) => t);

                try
                {
                    IImportManagerProcessing importManagerProcessing = null;

                    // File types other than CSV, TXT, XLSX and XML leave the processor null. No
                    // import runs, but the task entry is still removed.
                    switch (importTemplate.ImportFileType)
                    {
                        case ImportFileType.CSV:
                        case ImportFileType.TXT:
                            importManagerProcessing = EngineContext.Current.Resolve<IImportManagerProcessingCSV>();
                            break;

                        case ImportFileType.XLSX:
                            importManagerProcessing = EngineContext.Current.Resolve<IImportManagerProcessingXLSX>();
                            break;

                        case ImportFileType.XML:
                            importManagerProcessing = EngineContext.Current.Resolve<IImportManagerProcessingXML>();
                            break;
                    }

                    if (importManagerProcessing != null)
                    {
                        await importManagerProcessing.ExecuteImportAsync(importTemplate, fake);
                    }
                }
                finally
                {
                    // Running in finally clears the running state even when the processor throws.
                    // The exception still reaches the caller.
                    if (this.m_Tasks.ContainsKey(importTemplate.Id))
                    {
                        this.m_Tasks.Remove(importTemplate.Id, out var removedTask);
                    }
                }
            }
        }

        /// <summary>
        /// Is Import Template running
        /// </summary>
        /// <param name="importTemplate">Selected import template for import</param>
        /// <returns>result is true or false</returns>
        public virtual bool IsRunning(ImportTemplate importTemplate)
        {
            if (importTemplate == null)
            {
                return false;
            }

            // TryGetValue on the concurrent map lets IsRunning be called while imports add and
            // remove entries.
            if (this.m_Tasks.TryGetValue(importTemplate.Id, out var t))
            {
                if (t != null && t.IsRunning)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Is the key the one RunAsync posts with
        /// </summary>
        /// <param name="key">Key of the run-task request</param>
        /// <returns>result is true or false</returns>
        public virtual bool IsTaskKey(string key)
        {
            // A null key returns false. Otherwise the UTF-8 bytes are compared with
            // FixedTimeEquals, which returns false for different lengths. For equal lengths it
            // takes time that does not depend on where the bytes differ.
            return key != null && CryptographicOperations.FixedTimeEquals(Encoding.UTF8.GetBytes(key), Encoding.UTF8.GetBytes(this.m_TaskKey));
        }

        /// <summary>
        /// RunAsync
        /// </summary>
        /// <param name="importTemplate">Selected import template for import</param>
        /// <param name="fake">imitate only</param>
        public virtual async Task RunAsync(ImportTemplate importTemplate, bool fake)
        {
            // Debug info.
            if (this.m_showDebugInfo)
            {
                // The null-conditional is needed because the null check comes after this log line.
                await this.LogDebugAsync($"ImportManagerThread. RunAsync. Start. Id={importTemplate?.Id}");
            }

            // A template already in the task map is not posted again.
            if ((importTemplate == null) || this.IsRunning(importTemplate))
            {
                return;
            }

            // Get URL import Templates task.
            var importTemplateTaskUrl = await this.GetImportTemplateTaskURLAsync();

            if (this.m_showDebugInfo)
            {
                await this.LogDebugAsync($"ImportManagerThread. RunAsync. Start. Id={importTemplate.Id}, importTemplateTaskUrl={importTemplateTaskUrl}");
            }

            // An empty result means no run-task request is sent.
            if (string.IsNullOrWhiteSpace(importTemplateTaskUrl))
            {
                return;
            }

            // Call URL.
            var data = new FormUrlEncodedContent(new[]
            {
                new KeyValuePair<string, string>("id", importTemplate.Id.ToString()),
                new KeyValuePair<string, string>("fake", fake.ToString()),
                new KeyValuePair<string, string>("key", this.m_TaskKey),
            });

            // The form carries the fake flag as bool.ToString(), that is "True" or "False", and
            // the instance's task key.
            try
            {
                // The HTTP client is resolved from the engine container instead of being created
                // here.
                var client = EngineContext.Current.Resolve<TaskHttpClient>();

                try
                {
                    await client.PostAsync(importTemplateTaskUrl, data);
                }
                catch (HttpRequestException ex)
                {
                    // Try get URL without https
                    if (!importTemplateTaskUrl.StartsWith("https://") || !ex.Message.StartsWith("The SSL connection could not be established, see inner exception"))
                    {
                        throw;
                    }

                    // The call is retried once over plain http, but only when the URL used https
                    // and the error message starts with the SSL-connection text. An error from the
                    // retry goes to the outer handlers.
                    importTemplateTaskUrl = importTemplateTaskUrl.Replace("https://", "http://");

                    await client.PostAsync(importTemplateTaskUrl, data);
                }
                catch
                {
                    // Every other exception is passed on unchanged to the outer handlers.
                    throw;
                }
            }
            catch (HttpRequestException exc)
            {
                // Log error
                var l = new ZENDATRALogger(true); // need to be in log
                // A logger created with true writes this entry even when debug info is off.
                await l.LogMessageAsync($"Error. HttpRequestException Import Manager Task (RunAsync). StatusCode{exc.StatusCode}, error={exc.Message}. e.InnerException.Message={exc.InnerException?.Message}");

                // now just make a record in the common log
                var serviceScopeFactory = EngineContext.Current.Resolve<IServiceScopeFactory>();
                // ILogger is resolved in a new scope because this code can run outside a request.
                // The scope is disposed once the error is written.
                using (var scope = serviceScopeFactory.CreateScope())
                {
                    var logger = scope.ServiceProvider.GetRequiredService<ILogger>();
                    await logger.ErrorAsync(exc.Message, exc);
                }
            }
            catch (Exception exc)
            {
                // Log error
                var l = new ZENDATRALogger(true); // need to be in log
                // Every other failure is logged the same way and not rethrown. RunAsync therefore
                // never throws after the null check, and a loop over templates goes on after one
                // fails.
                await l.LogMessageAsync("Error. Import Manager Task (RunAsync). error=" + exc.Message + ". e.InnerException.Message=" + exc.InnerException?.Message);

                // now just make a record in the common log
                var serviceScopeFactory = EngineContext.Current.Resolve<IServiceScopeFactory>();
                using (var scope = serviceScopeFactory.CreateScope())
                {
                    var logger = scope.ServiceProvider.GetRequiredService<ILogger>();
                    await logger.ErrorAsync(exc.Message, exc);
                }
            }
        }
    }
}
