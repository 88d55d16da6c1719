/*
 * Wraps an injected HttpClient to send form-encoded POST requests; the response is awaited but
 * neither returned nor checked.
 */
using System.Net.Http;
using System.Threading.Tasks;

namespace MelveVo.Plugin.Feed.ImportManager.Services
{
    public class ImportManagerHttpClient
    {
        private readonly HttpClient _client;

        public ImportManagerHttpClient(HttpClient client)
        {
            _client = client;
        }

        public async Task PostAsync(string url, FormUrlEncodedContent data)
        {
            await _client.PostAsync(url, data);
        }
    }
}
