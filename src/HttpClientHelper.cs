/// <summary>
/// Sends HTTP requests through WebRequest and buffers each whole response body in memory. A request
/// can go through a proxy built from ProxySettings, carry query parameters appended to the URL, and
/// write form fields as a POST body. Every SendRequest and FetchText overload funnels into
/// SendRequest, and the FetchText family adds UTF-8 decoding on top. Cookies passed in a list are
/// sent with the request, and the same list is then refilled with the cookies the response returns.
/// One process-wide user agent, stored in a static field, is applied to every request while it is
/// non-empty.
/// </summary>
internal static class HttpClientHelper {
    /// <summary>
    /// Shared by every request in the process; while it is empty this code sets no UserAgent,
    /// leaving the framework default.
    /// </summary>
    private static string userAgent = string.Empty;

    /// <summary>
    /// Builds and sends one request and returns its full body in a ResponseBuffer rewound to
    /// position 0. Query parameters are added before WebRequest.Create because the address is fixed
    /// once the request exists. Form parameters are sent only when postForm is true; otherwise they
    /// are ignored and the framework's default method is used. The casts to HttpWebRequest hold
    /// only for http and https URLs.
    /// </summary>
    internal static HttpClientHelper.ResponseBuffer SendRequest(HttpClientHelper.ProxySettings proxySettings, string url, System.Collections.Generic.List<System.Net.Cookie> cookies, HttpClientHelper.FormParameters queryParameters, bool postForm, HttpClientHelper.FormParameters formParameters) {
        System.Net.WebProxy proxy = HttpClientHelper.ProxySettings.CreateProxyFrom(proxySettings);
        if (queryParameters != null) {
            // The first pair is prefixed with '?' only when ApplyToUrl finds no marker in the URL;
            // otherwise it gets '&'.
            queryParameters.ApplyToUrl(ref url, false);
        }
        System.Net.WebRequest request = System.Net.WebRequest.Create(url);
        if (cookies != null) {
            // A fresh container is filled from the caller's list for each request;
            // CookieContainer.Add requires each cookie to carry a domain.
            System.Net.CookieContainer cookieContainer = new System.Net.CookieContainer();
            foreach (System.Net.Cookie cookie in cookies) {
                cookieContainer.Add(cookie);
            }
            ((System.Net.HttpWebRequest)request).CookieContainer = cookieContainer;
        }
        if (userAgent.Length > 0) {
            ((System.Net.HttpWebRequest)request).UserAgent = userAgent;
        }
        // A null proxy, from null settings or disabled settings, means this request uses no proxy
        // at all rather than the system default.
        request.Proxy = proxy;
        if (formParameters != null) {
            if (postForm) {
                // The method, content type and body must be written before GetResponse below; an
                // empty collection writes nothing.
                formParameters.WritePostBody(request);
            }
        }
        HttpClientHelper.ResponseBuffer buffer = new HttpClientHelper.ResponseBuffer();
        try {
            // GetResponse throws WebException for error statuses, in which case the finally still
            // rewinds the buffer but no buffer is returned.
            using (System.Net.HttpWebResponse response = (System.Net.HttpWebResponse)request.GetResponse()) {
                if (cookies != null) {
                    // The caller's list is replaced, not merged, so cookies that were sent but not
                    // returned are dropped from it.
                    cookies.Clear();
                    foreach (System.Net.Cookie cookie in response.Cookies) {
                        cookies.Add(cookie);
                    }
                }
                // Disposing the writer closes the buffer, which only rewinds it, so the copied
                // data survives these using blocks.
                using (System.IO.Stream responseStream = response.GetResponseStream())
                using (System.IO.BinaryReader reader = new System.IO.BinaryReader(responseStream))
                using (System.IO.BinaryWriter writer = new System.IO.BinaryWriter(buffer)) {
                    // Each Read returns at most 4096 bytes and 0 at end of stream; a 10000-byte
                    // body typically arrives as 4096, 4096 and 1808.
                    byte[] chunk = new byte[4096];
                    int count = reader.Read(chunk, 0, 4096);
                    while (count > 0) {
                        writer.Write(chunk, 0, count);
                        count = reader.Read(chunk, 0, 4096);
                    }
                }
            }
        } finally {
            // Rewinding here lets callers read from the start without seeking.
            buffer.Close();
        }
        return buffer;
    }

    /// <summary>
    /// These overloads fill the omitted arguments with null or false, so they send no cookies, and
    /// they write no body unless postForm is passed as true.
    /// </summary>
    internal static HttpClientHelper.ResponseBuffer SendRequestWithOptions(HttpClientHelper.ProxySettings proxySettings, string url, HttpClientHelper.FormParameters queryParameters, bool postForm, HttpClientHelper.FormParameters formParameters) {
        return SendRequest(proxySettings, url, null, queryParameters, postForm, formParameters);
    }

    internal static HttpClientHelper.ResponseBuffer SendRequestWithForm(HttpClientHelper.ProxySettings proxySettings, string url, HttpClientHelper.FormParameters queryParameters) {
        return SendRequest(proxySettings, url, null, queryParameters, false, null);
    }

    internal static HttpClientHelper.ResponseBuffer SendRequestWithProxy(HttpClientHelper.ProxySettings proxySettings, string url) {
        return SendRequest(proxySettings, url, null, null, false, null);
    }

    /// <summary>
    /// With no proxy settings, request.Proxy becomes null and no proxy is used.
    /// </summary>
    internal static HttpClientHelper.ResponseBuffer SendSimpleRequest(string url) {
        return SendRequest(null, url, null, null, false, null);
    }

    /// <summary>
    /// Decodes the buffer as UTF-8 from its current position, which SendRequest leaves at 0.
    /// Disposing the reader only rewinds the buffer, so the same buffer can be read again or saved
    /// afterwards.
    /// </summary>
    internal static string ReadResponseText(HttpClientHelper.ResponseBuffer buffer) {
        System.Text.StringBuilder text = new System.Text.StringBuilder();
        using (System.IO.StreamReader reader = new System.IO.StreamReader(buffer, System.Text.Encoding.UTF8)) {
            char[] chunk = new char[4096];
            int count = reader.Read(chunk, 0, 4096);
            while (count > 0) {
                text.Append(chunk, 0, count);
                count = reader.Read(chunk, 0, 4096);
            }
            reader.Close();
        }
        return text.ToString();
    }

    /// <summary>
    /// FileMode.Create overwrites an existing file. MemoryStream.WriteTo copies the whole buffer
    /// regardless of its position, and the final Close rewinds it for later reads.
    /// </summary>
    internal static void SaveResponseToFile(HttpClientHelper.ResponseBuffer buffer, string path) {
        using (System.IO.FileStream file = new System.IO.FileStream(path, System.IO.FileMode.Create)) {
            buffer.WriteTo(file);
            file.Close();
        }
        buffer.Close();
    }

    /// <summary>
    /// Follows the same path as SendRequest, including the cookie list refill, then decodes the
    /// body as UTF-8.
    /// </summary>
    internal static string FetchText(HttpClientHelper.ProxySettings proxySettings, string url, System.Collections.Generic.List<System.Net.Cookie> cookies, HttpClientHelper.FormParameters queryParameters, bool postForm, HttpClientHelper.FormParameters formParameters) {
        return ReadResponseText(SendRequest(proxySettings, url, cookies, queryParameters, postForm, formParameters));
    }

    internal static string FetchTextWithOptions(HttpClientHelper.ProxySettings proxySettings, string url, HttpClientHelper.FormParameters queryParameters, bool postForm, HttpClientHelper.FormParameters formParameters) {
        return FetchText(proxySettings, url, null, queryParameters, postForm, formParameters);
    }

    internal static string FetchTextWithForm(HttpClientHelper.ProxySettings proxySettings, string url, HttpClientHelper.FormParameters queryParameters) {
        return FetchText(proxySettings, url, null, queryParameters, false, null);
    }

    internal static string FetchTextWithProxy(HttpClientHelper.ProxySettings proxySettings, string url) {
        return FetchText(proxySettings, url, null, null, false, null);
    }

    internal static string FetchTextSimple(string url) {
        return FetchText(null, url, null, null, false, null);
    }

    internal static string GetUserAgent() {
        return userAgent;
    }

    /// <summary>
    /// Applies to requests sent afterwards. Null must not be passed, because SendRequest reads the
    /// Length of this value.
    /// </summary>
    internal static void SetUserAgent(string value) {
        userAgent = value;
    }

    /// <summary>
    /// A MemoryStream whose Close only resets Position to 0 and releases nothing. Stream.Dispose
    /// calls Close, so using blocks and wrapping readers or writers leave the data readable.
    /// </summary>
    internal sealed class ResponseBuffer : System.IO.MemoryStream {
        public ResponseBuffer() {
        }

        public override void Close() {
            this.Position = 0L;
        }
    }

    /// <summary>
    /// Name-value pairs rendered as key=value text joined by '&amp;', used either as a URL query or
    /// as a POST body.
    /// </summary>
    internal sealed class FormParameters : System.Collections.Specialized.NameValueCollection {
        public FormParameters() {
        }

        /// <summary>
        /// Appends the pair at index, prefixed by '&amp;' unless it is the first; the first gets
        /// '?' only outside a POST body. An out-of-range index writes nothing and returns false.
        /// Only the value is URL-encoded, and the key is written as stored. base[index] joins
        /// several values for one key with commas, so key a with values 1 and 2 gives a=1%2c2.
        /// </summary>
        internal bool AppendParameter(ref bool isFirst, System.Text.StringBuilder builder, int index, bool isPostBody) {
            if (index >= 0 && index < this.Count) {
                if (isFirst) {
                    if (!isPostBody) {
                        builder.Append('?');
                    }
                    // Cleared so that every later pair is prefixed with '&'.
                    isFirst = false;
                } else {
                    builder.Append('&');
                }
                builder.Append(GetKey(index));
                builder.Append('=');
                builder.Append(System.Web.HttpUtility.UrlEncode(base[index]));
                return true;
            }
            return false;
        }

        /// <summary>
        /// Appends every pair to url in collection order. isFirst starts true only when the decoded
        /// marker does not occur in url. With isFirst true and isPostBody true, pairs a=1 and b=x y
        /// give a=1&amp;b=x+y.
        /// </summary>
        internal void ApplyToUrl(ref string url, bool isPostBody) {
            bool isFirst = url.IndexOf(StringDecoder.Decode(-1375337126)) == -1;
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            for (int index = 0; index < this.Count; index++) {
                AppendParameter(ref isFirst, builder, index, isPostBody);
            }
            url = url + builder.ToString();
        }

        /// <summary>
        /// An empty collection leaves the request untouched, including its method. Method, content
        /// type and length are set before GetRequestStream, since they cannot change once the
        /// stream is open. ContentLength is the UTF-8 byte count of the body.
        /// </summary>
        internal void WritePostBody(System.Net.WebRequest request) {
            string body = string.Empty;
            if (this.Count > 0) {
                ApplyToUrl(ref body, true);
                System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
                byte[] bytes = encoding.GetBytes(body);
                request.Method = StringDecoder.Decode(-1375309198);
                request.ContentType = StringDecoder.Decode(-1375309171);
                request.ContentLength = bytes.Length;
                using (System.IO.Stream requestStream = request.GetRequestStream()) {
                    requestStream.Write(bytes, 0, bytes.Length);
                }
            }
        }
    }

    internal sealed class ProxySettings {
        protected bool proxyEnabled;
        protected string proxyAddress;
        protected bool bypassLocal;
        protected string userName;
        protected string password;
        protected string domain;

        internal ProxySettings() {
        }

        internal ProxySettings(bool proxyEnabled, string proxyAddress, bool bypassLocal, string userName, string password, string domain) {
            this.proxyEnabled = proxyEnabled;
            this.domain = domain;
            this.password = password;
            this.proxyAddress = proxyAddress;
            this.userName = userName;
            this.bypassLocal = bypassLocal;
        }

        /// <summary>
        /// Returns null when disabled, so the request runs with no proxy. When enabled, credentials
        /// are always attached, even if the user name is null or empty, and bypassLocal decides
        /// whether local addresses skip the proxy.
        /// </summary>
        internal System.Net.WebProxy CreateProxy() {
            System.Net.WebProxy proxy = null;
            if (GetEnabled()) {
                // Both branches use the address string as given, with any scheme and port it holds.
                if (GetBypassLocal()) {
                    proxy = new System.Net.WebProxy(GetProxyAddress(), true);
                } else {
                    proxy = new System.Net.WebProxy(GetProxyAddress(), false);
                }
                proxy.Credentials = new System.Net.NetworkCredential(GetUserName(), GetPassword(), GetDomain());
            }
            return proxy;
        }

        /// <summary>
        /// Static so that callers can pass null settings, which yield a null proxy.
        /// </summary>
        internal static System.Net.WebProxy CreateProxyFrom(HttpClientHelper.ProxySettings settings) {
            if (settings != null) {
                return settings.CreateProxy();
            }
            return null;
        }

        internal bool GetEnabled() {
            return proxyEnabled;
        }

        internal void SetEnabled(bool value) {
            proxyEnabled = value;
        }

        internal string GetProxyAddress() {
            return proxyAddress;
        }

        internal void SetProxyAddress(string value) {
            proxyAddress = value;
        }

        internal string GetDomain() {
            return domain;
        }

        internal void SetDomain(string value) {
            domain = value;
        }

        internal string GetPassword() {
            return password;
        }

        internal void SetPassword(string value) {
            password = value;
        }

        internal string GetUserName() {
            return userName;
        }

        internal void SetUserName(string value) {
            userName = value;
        }

        internal bool GetBypassLocal() {
            return bypassLocal;
        }

        internal void SetBypassLocal(bool value) {
            bypassLocal = value;
        }
    }
}
