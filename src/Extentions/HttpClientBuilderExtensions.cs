using Microsoft.Extensions.DependencyInjection;
using System.Net.Http;


namespace MelveVo.Plugin.Feed.ImportManager.Extentions
{
    public static class HttpClientBuilderExtensions
    {
        /// <summary>
        /// Disables SSL certificate verification for the <see cref="IHttpClientBuilder" />.
        /// </summary>
        /// <param name="httpClientBuilder">The <see cref="IHttpClientBuilder" /> to configure.</param>
        public static void WithIgnoreSSL(this IHttpClientBuilder httpClientBuilder)
        {
            httpClientBuilder.ConfigurePrimaryHttpMessageHandler(provider =>
                    new HttpClientHandler
                    {
                        ServerCertificateCustomValidationCallback = (sender, cert, chain, sslPolicyErrors) => true
                    }
            );
        }
    }
}
