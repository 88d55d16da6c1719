// Stand-in for nopCommerce 4.60's web host (Nop.Web): the entry point, `dotnet run --project stubs/Nop.Web -- --urls http://127.0.0.1:5080`.
using Microsoft.Extensions.Hosting;
using Nop.Web;

var app = await NopWebHost.StartAsync(args);
await app.WaitForShutdownAsync();
