// Stand-in for nopCommerce 4.60's web host (Nop.Web): the schedule task endpoint the task scheduler posts to, running the task as nopCommerce's ScheduleTaskRunner does.
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Nop.Services.Logging;
using Nop.Services.ScheduleTasks;

namespace Nop.Web.Controllers
{
    /// <summary>
    /// Runs a schedule task on request of the task scheduler
    /// </summary>
    public partial class ScheduleTaskController : Controller
    {
        #region Fields

        private readonly ILogger _logger;
        private readonly IScheduleTaskService _scheduleTaskService;

        #endregion

        #region Ctor

        public ScheduleTaskController(ILogger logger, IScheduleTaskService scheduleTaskService)
        {
            _logger = logger;
            _scheduleTaskService = scheduleTaskService;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Runs the enabled task of the type once per its period, recording its start, end and success
        /// </summary>
        /// <param name="taskType">Task type (full name of the IScheduleTask class)</param>
        [HttpPost("scheduletask/runtask")]
        [IgnoreAntiforgeryToken]
        public virtual async Task<IActionResult> RunTask(string taskType)
        {
            var scheduleTask = await _scheduleTaskService.GetTaskByTypeAsync(taskType);
            if (scheduleTask == null || !scheduleTask.Enabled)
                return NoContent();

            //run once per period
            if (scheduleTask.LastStartUtc.HasValue && (DateTime.UtcNow - scheduleTask.LastStartUtc.Value).TotalSeconds < scheduleTask.Seconds)
                return NoContent();

            scheduleTask.LastStartUtc = DateTime.UtcNow;
            await _scheduleTaskService.UpdateTaskAsync(scheduleTask);

            try
            {
                var type = AppDomain.CurrentDomain.GetAssemblies()
                    .Select(assembly => assembly.GetType(scheduleTask.Type))
                    .FirstOrDefault(type => type != null && typeof(IScheduleTask).IsAssignableFrom(type))
                    ?? throw new Exception($"Schedule task ({scheduleTask.Type}) cannot by instantiated");

                var task = (IScheduleTask)ActivatorUtilities.CreateInstance(HttpContext.RequestServices, type);
                await task.ExecuteAsync();

                scheduleTask.LastEndUtc = scheduleTask.LastSuccessUtc = DateTime.UtcNow;
            }
            catch (Exception exception)
            {
                scheduleTask.Enabled = !scheduleTask.StopOnError;
                scheduleTask.LastEndUtc = DateTime.UtcNow;
                await _logger.ErrorAsync($"Error while running the '{scheduleTask.Name}' schedule task. {exception.Message}", exception);
            }

            await _scheduleTaskService.UpdateTaskAsync(scheduleTask);

            return NoContent();
        }

        #endregion
    }
}
