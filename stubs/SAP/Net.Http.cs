// Stand-in for SAP.Net.Http.HttpClient, the app's conversation manager: a real HTTP client over
// System.Net.Http whose cookies go into the app-wide cookie store of the Windows.Web.Http stand-in.
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Windows.Web.Http;
using Windows.Web.Http.Headers;

namespace SAP.Net.Http
{
    public class HttpClient
    {
        private static readonly System.Net.Http.HttpClient client =
            new System.Net.Http.HttpClient(new HttpClientHandler { CookieContainer = HttpCookieManager.Cookies });

        /// <summary>Sent with every request.</summary>
        public HttpRequestHeaderCollection DefaultRequestHeaders { get; } = new HttpRequestHeaderCollection();

        public bool ShouldHandleXcsrfToken { get; set; } = true;

        /// <summary>Throws HttpRequestException on a status that is not a success.</summary>
        public async Task PostAsync(Uri uri, Func<IHttpContent> content)
        {
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, uri);
            request.Content = new StringContent(await content().ReadAsStringAsync());
            foreach (var header in DefaultRequestHeaders)
                request.Headers.TryAddWithoutValidation(header.Key, header.Value);
            using (HttpResponseMessage response = await client.SendAsync(request))
                response.EnsureSuccessStatusCode();
        }
    }
}
