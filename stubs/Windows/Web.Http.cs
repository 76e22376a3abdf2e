// Stand-in for the Windows runtime HTTP types that src/ and the conversation manager use. As on
// Windows, every filter reads the one app-wide cookie store.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;

namespace Windows.Web.Http
{
    public interface IHttpContent
    {
        Task<string> ReadAsStringAsync();
    }

    public class HttpStringContent : IHttpContent
    {
        private readonly string content;

        public HttpStringContent(string content)
        {
            this.content = content;
        }

        public Task<string> ReadAsStringAsync()
        {
            return Task.FromResult(content);
        }
    }

    public class HttpCookie
    {
        public string Name { get; internal set; }
        public string Value { get; internal set; }
    }

    public class HttpCookieCollection : List<HttpCookie>
    {
    }

    public class HttpCookieManager
    {
        /// <summary>The app-wide cookie store.</summary>
        internal static readonly CookieContainer Cookies = new CookieContainer();

        public HttpCookieCollection GetCookies(Uri uri)
        {
            HttpCookieCollection result = new HttpCookieCollection();
            foreach (Cookie cookie in Cookies.GetCookies(uri))
                result.Add(new HttpCookie { Name = cookie.Name, Value = cookie.Value });
            return result;
        }
    }
}

namespace Windows.Web.Http.Filters
{
    public class HttpBaseProtocolFilter : IDisposable
    {
        public HttpCookieManager CookieManager { get; } = new HttpCookieManager();

        public void Dispose()
        {
        }
    }
}

namespace Windows.Web.Http.Headers
{
    public class HttpRequestHeaderCollection : IEnumerable<KeyValuePair<string, string>>
    {
        private readonly Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public bool TryAddWithoutValidation(string name, string value)
        {
            return headers.TryAdd(name, value);
        }

        public bool Remove(string name)
        {
            return headers.Remove(name);
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            return headers.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
