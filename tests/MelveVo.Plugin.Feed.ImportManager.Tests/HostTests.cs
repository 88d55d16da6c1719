/*
 * Checks the plugin inside the running host: the admin home page must show the plugin's three menu
 * links and its not-registered warning, and a POST to the schedule task endpoint must run
 * ImportManagerTask.
 */
using Nop.Core.Infrastructure;
using Nop.Services.ScheduleTasks;
using Xunit;

namespace MelveVo.Plugin.Feed.ImportManager.Tests;

[Collection(nameof(PluginCollection))]
public class HostTests
{
    private readonly PluginFixture _fixture;

    public HostTests(PluginFixture fixture) => _fixture = fixture;

    [Fact]
    public async Task AdminHomeShowsPluginMenuAndNotRegisteredWarning()
    {
        // The relative path resolves against the fixture client's base address, so this is the
        // admin home page as the test host renders it.
        var html = await _fixture.Client.GetStringAsync("Admin");

        Assert.Contains("<a href=\"/Admin/ImportManager/List\">Import templates</a>", html);
        Assert.Contains("<a href=\"/Admin/ImportManager/LogList\">Import reports</a>", html);
        Assert.Contains("<a href=\"/Admin/ImportManagerSettings/Configure\">Settings</a>", html);
        Assert.Contains("MelveVo.ImportManager. The Import Manager is not registered.", html);
    }

    [Fact]
    public async Task RunTaskPostRunsImportManagerTask()
    {
        var task = await EngineContext.Current.Resolve<IScheduleTaskService>().GetTaskByTypeAsync(typeof(ImportManagerTask).FullName);
        // Both timestamps are cleared first, so the later NotNull assertion proves that this POST
        // set LastSuccessUtc and not an earlier run.
        task.LastStartUtc = task.LastSuccessUtc = null;

        var response = await _fixture.Client.PostAsync("scheduletask/runtask",
            new FormUrlEncodedContent(new Dictionary<string, string> { ["taskType"] = task.Type }));

        response.EnsureSuccessStatusCode();
        Assert.NotNull(task.LastSuccessUtc);
        Assert.True(task.LastEndUtc >= task.LastStartUtc);
    }
}
