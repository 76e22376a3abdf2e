/*
 * Collects an HTTP client's request headers and cookies into one string of semicolon-terminated
 * custom_header= and set_cookie= entries. GetAuthStreamParams first sends an empty POST to the
 * given URL through ExecuteBogusRequest, with a temporary session header and XCSRF handling
 * switched off, and ignores any error from it. It then reads the client's default headers and the
 * cookies that the platform cookie manager holds for that URL. The result is an empty string when
 * the client is null.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
 
using Windows.Web.Http;
using Windows.Web.Http.Filters;
using Windows.Web.Http.Headers;
using SAP.Net.Http;
using lodatawinrt;
using HttpClient = SAP.Net.Http.HttpClient;

namespace SAP.Data.OData.Offline.Store
{
    class HttpConversation
    {
        HttpClient convMan;
        public HttpConversation(HttpClient convMan)
        {
            this.convMan = convMan;
        }

        private async Task ExecuteBogusRequest(Uri url) 
        {
            // The session header is added before the POST and removed after it even when the POST
            // fails, because the catch swallows every exception; ShouldHandleXcsrfToken stays
            // false afterwards.
            convMan.DefaultRequestHeaders.TryAddWithoutValidation("ml-session-id-from-client", "4599e27a-1cf4-46c1-a6ba-000000000000");
            convMan.ShouldHandleXcsrfToken = false;
            try
            {
                await this.convMan.PostAsync(url, () => new HttpStringContent(""));
            }
            //if the server returns an error eg.401, 404, we need to ignore
            catch (Exception){}
            convMan.DefaultRequestHeaders.Remove("ml-session-id-from-client");
        }

        private static String encodeCookie(String cookie)
        {
            // Percent-encodes space, comma, semicolon and backslash so a value cannot break the
            // entry list, e.g. "a b;c" becomes "a%20b%3Bc"; every other character, including '%',
            // passes unchanged.
            return cookie.Replace(" ", "%20").Replace(",", "%2C").Replace(";", "%3B").Replace("\\", "%5C");
        }


        public async Task<String> GetAuthStreamParams(String authURL)
        {
            Uri u = new Uri(authURL);
            StringBuilder sb = new StringBuilder();
            // With a null client nothing is appended, but the Uri constructor above still throws
            // on a malformed URL.
            if (convMan != null)
            {
                await this.ExecuteBogusRequest(u);

                // Each default header becomes custom_header=Key:Value; the temporary session
                // header was already removed, so it is not included.
                foreach (var header in this.convMan.DefaultRequestHeaders)
                {
                    sb.Append("custom_header=" + header.Key + ":" + header.Value + ";");
                }
                HttpBaseProtocolFilter filter = new HttpBaseProtocolFilter();
                try
                {
                    HttpCookieCollection cookies = filter.CookieManager.GetCookies(u);
                    foreach (var cookie in cookies)
                    {
                        sb.Append("set_cookie=" + cookie.Name + "=" + encodeCookie(cookie.Value) + ";");
                    }
                }
                finally
                {
                    // The filter is created only to reach the cookie manager and is disposed even
                    // if reading cookies throws.
                    filter.Dispose();
                }
            }
            return sb.ToString();
        }
    }
}
