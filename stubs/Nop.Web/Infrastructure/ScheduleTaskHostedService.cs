// Stand-in for nopCommerce 4.60's web host (Nop.Web): the task scheduler, posting each due task to the store's scheduletask/runtask.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Nop.Core;
using Nop.Core.Http;
using Nop.Services.Logging;
using Nop.Services.ScheduleTasks;

namespace Nop.Web.Infrastructure
{
    /// <summary>
    /// Runs the enabled schedule tasks at their interval, as nopCommerce's task scheduler does
    /// </summary>
    public class ScheduleTaskHostedService : BackgroundService
    {
        #region Fields

        private static readonly TimeSpan _checkInterval = TimeSpan.FromSeconds(10);

        private readonly IHttpClientFactory _httpClientFactory;
        private readonly IServiceProvider _serviceProvider;

        #endregion

        #region Ctor

        public ScheduleTaskHostedService(IHttpClientFactory httpClientFactory, IServiceProvider serviceProvider)
        {
            _httpClientFactory = httpClientFactory;
            _serviceProvider = serviceProvider;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Every few seconds, posts the due tasks (last start, or the site's start, plus the task's seconds passed)
        /// </summary>
        /// <param name="stoppingToken">Triggered when the site stops</param>
        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            var startedUtc = DateTime.UtcNow;
            using var timer = new PeriodicTimer(_checkInterval);

            while (await timer.WaitForNextTickAsync(stoppingToken))
            {
                using var scope = _serviceProvider.CreateScope();
                try
                {
                    var store = await scope.ServiceProvider.GetRequiredService<IStoreContext>().GetCurrentStoreAsync();
                    if (store == null)
                        continue;

                    var dueTasks = (await scope.ServiceProvider.GetRequiredService<IScheduleTaskService>().GetAllTasksAsync())
                        .Where(task => (task.LastStartUtc ?? startedUtc).AddSeconds(task.Seconds) <= DateTime.UtcNow)
                        .ToList();

                    var client = _httpClientFactory.CreateClient(NopHttpDefaults.DefaultHttpClient);
                    foreach (var task in dueTasks)
                    {
                        var data = new FormUrlEncodedContent(new Dictionary<string, string> { ["taskType"] = task.Type });
                        using var response = await client.PostAsync($"{store.Url.TrimEnd('/')}/scheduletask/runtask", data, stoppingToken);
                    }
                }
                catch (Exception exception) when (!stoppingToken.IsCancellationRequested)
                {
                    await scope.ServiceProvider.GetRequiredService<ILogger>().ErrorAsync("Error while running the schedule tasks.", exception);
                }
            }
        }

        #endregion
    }
}
