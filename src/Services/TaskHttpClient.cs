/*
 * Wraps an injected HttpClient to send form-encoded POST requests; the response is awaited but
 * discarded, so callers see only exceptions, never status codes.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace MelveVo.Plugin.Feed.ImportManager.Services
{
    public class TaskHttpClient
    {
        private readonly HttpClient _httpClient;

        public TaskHttpClient(HttpClient client)
        {
            _httpClient = client;
        }

        public async Task PostAsync(string url, FormUrlEncodedContent data)
        {
            await _httpClient.PostAsync(url, data);
        }
    }
}
