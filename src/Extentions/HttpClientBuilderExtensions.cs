using Microsoft.Extensions.DependencyInjection;
using System.Net.Http;
using System.Net.Security;


namespace MelveVo.Plugin.Feed.ImportManager.Extentions
{
    public static class HttpClientBuilderExtensions
    {
        /// <summary>
        /// Accepts for the <see cref="IHttpClientBuilder" /> only the server certificates that pass the SSL checks.
        /// </summary>
        /// <param name="httpClientBuilder">The <see cref="IHttpClientBuilder" /> to configure.</param>
        public static void WithSslCertificateValidation(this IHttpClientBuilder httpClientBuilder)
        {
            // A server certificate is accepted only when validation reports no policy errors. Any
            // error, such as a name mismatch or an untrusted chain, fails the request.
            httpClientBuilder.ConfigurePrimaryHttpMessageHandler(provider =>
                    new HttpClientHandler
                    {
                        ServerCertificateCustomValidationCallback = (sender, cert, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None
                    }
            );
        }
    }
}
