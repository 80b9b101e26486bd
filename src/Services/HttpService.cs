/*
 * Provides one process-wide HttpClient that sends GET, POST, PUT and DELETE requests with an
 * optional bearer token taken from the AppMngr, and turns JSON responses into the requested type.
 * Every public verb builds an HttpRequestMessage and hands it to the private MakeRequest, which
 * applies a per-call timeout linked with the caller's cancellation token. On a 401 or 403 with
 * refreshToken set, MakeRequest refreshes the token and sends a clone with refresh turned off. A
 * 401 HttpException, when a loginRequired handler is attached, logs the user out, asks the handler
 * to sign in, and on success resends a clone. Successful bodies are read as a string and parsed
 * with DataContractJsonSerializer, and an empty body yields default(T).
 */
using PelteMex.AppManager;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.ExceptionServices;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Web.Script.Serialization;

namespace PelteMex.Services
{
    public sealed class HttpService : HttpClient
    {
        /// <summary>
        /// The single shared client, created in the static constructor and exposed through
        /// Instance; the private constructor stops other code from creating more.
        /// </summary>
        static readonly HttpService instance;

        /// <summary>
        /// Default per-request timeout in milliseconds, which is 120 seconds, enforced by the
        /// CancellationTokenSource in MakeRequest.
        /// </summary>
        const int DefaultTimeout = 120000;

        // delegate that can be tied to in order to catch Login Required Event
        public delegate Task<LoginRequiredResult> LoginRequired();

        // event delegate that can be tied to in order to catch Login Required Event
        public event LoginRequired loginRequired;

        // static constructor to change default max http connections default (2)
        static HttpService()
        {
            instance = new HttpService();
            ServicePointManager.DefaultConnectionLimit = 20;
        }

        HttpService()
          : base()
        {
            // HttpClient's own timeout is turned off so that only the per-call token in
            // MakeRequest limits a request; otherwise HttpClient's 100-second default would cut
            // requests off before the 120-second default here.
            Timeout = System.Threading.Timeout.InfiniteTimeSpan;
        }

        public static HttpService Instance
        {
            get { return instance; }
        }

        public async Task<T> Get<T>(string url, AppMngr appMngr)
        {
            return await Get<T>(url, appMngr, DefaultTimeout, true);
        }

        public async Task<T> Get<T>(string url, AppMngr appMngr, bool refreshToken)
        {
            return await Get<T>(url, appMngr, DefaultTimeout, refreshToken);
        }

        /// <summary>
        /// The timeout is in milliseconds, and default(CancellationToken) is passed, so only the
        /// timeout can cancel this call.
        /// </summary>
        public async Task<T> Get<T>(string url, AppMngr appMngr, int timeout = DefaultTimeout, bool refreshToken = true)
        {
            return await Get<T>(url, appMngr, default(CancellationToken), timeout, refreshToken);
        }

        /// <summary>
        /// A null or empty url is not rejected here; it leaves RequestUri null, and MakeRequest
        /// then reports it as a 401 HttpException.
        /// </summary>
        public async Task<T> Get<T>(string url, AppMngr appMngr, CancellationToken cancellationToken, int timeout = DefaultTimeout, bool refreshToken = true)
        {
            HttpRequestMessage requestMessage = new HttpRequestMessage();
            requestMessage.RequestUri = string.IsNullOrEmpty(url) ? null : new Uri(url);
            requestMessage.Method =  HttpMethod.Get;
            return await MakeRequest<T>(requestMessage, appMngr, cancellationToken, timeout, refreshToken);
        }

        /// <summary>
        /// The body is read as a JSON array into List&lt;T&gt;, with the default timeout and no
        /// caller cancellation.
        /// </summary>
        public async Task<List<T>> GetAll<T>(string url, AppMngr appMngr,  bool refreshToken = true)
        {
            HttpRequestMessage requestMessage = new HttpRequestMessage();
            requestMessage.RequestUri = string.IsNullOrEmpty(url) ? null : new Uri(url);
            requestMessage.Method = HttpMethod.Get;
            return await MakeRequest<List<T>>(requestMessage, appMngr, refreshToken);
        }

        /// <summary>
        /// Sends a POST with no content, so MakeRequest has no body to copy for a retry.
        /// </summary>
        public async Task<TResponse> Post<TResponse>(string url, AppMngr appMngr,  int timeout = DefaultTimeout, bool refreshToken = true)
        {
            HttpRequestMessage requestMessage = new HttpRequestMessage();
            requestMessage.RequestUri = string.IsNullOrEmpty(url) ? null : new Uri(url);
            requestMessage.Method = HttpMethod.Post;
            return await MakeRequest<TResponse>(requestMessage, appMngr, CancellationToken.None, timeout, refreshToken);
        }

        /// <summary>
        /// An empty response body, such as one from a 204 reply, comes back as default(TResponse).
        /// </summary>
        public async Task<TResponse> Delete<TResponse>(string url, AppMngr appMngr, bool refreshToken = true)
        {
            HttpRequestMessage requestMessage = new HttpRequestMessage();
            requestMessage.RequestUri = string.IsNullOrEmpty(url) ? null : new Uri(url);
            requestMessage.Method = HttpMethod.Delete;
            return await MakeRequest<TResponse>(requestMessage, appMngr, refreshToken);
        }

        public async Task<TResponse> Post<TRequest, TResponse>(string url, AppMngr appMngr, TRequest payload, int timeout = DefaultTimeout, bool refreshToken = true)
        {
            HttpRequestMessage requestMessage = new HttpRequestMessage();
            requestMessage.RequestUri = string.IsNullOrEmpty(url) ? null : new Uri(url);
            requestMessage.Method = HttpMethod.Post;
            JavaScriptSerializer ser = new JavaScriptSerializer();
            // The serializer's length limit is raised so that large payloads serialize instead of
            // throwing.
            ser.MaxJsonLength = Int32.MaxValue;
            var content = new StringContent(ser.Serialize(payload), Encoding.UTF8, "application/json");
            requestMessage.Content = content;
            return await MakeRequest<TResponse>(requestMessage, appMngr, CancellationToken.None, timeout, refreshToken);
        }

        public async Task<TResponse> Post<TResponse>(string url, HttpContent requestContent, AppMngr appMngr, int timeout = DefaultTimeout, bool refreshToken = true)
        {
            HttpRequestMessage requestMessage = new HttpRequestMessage();
            requestMessage.RequestUri = string.IsNullOrEmpty(url) ? null : new Uri(url);
            requestMessage.Method = HttpMethod.Post;
            // The caller's content becomes the body, and MakeRequest may replace it on this
            // message with a byte copy before a retry.
            requestMessage.Content = requestContent;
            return await MakeRequest<TResponse>(requestMessage, appMngr, CancellationToken.None, timeout, refreshToken);
        }

        public async Task<TResponse> Put<TResponse>(string url, HttpContent requestContent, AppMngr appMngr, int timeout = DefaultTimeout, bool refreshToken = true)
        {
            HttpRequestMessage requestMessage = new HttpRequestMessage();
            requestMessage.RequestUri = string.IsNullOrEmpty(url) ? null : new Uri(url);
            requestMessage.Method = HttpMethod.Put;
            requestMessage.Content = requestContent;
            return await MakeRequest<TResponse>(requestMessage, appMngr, CancellationToken.None, timeout, refreshToken);
        }

        /// <summary>
        /// This shortcut uses the default timeout and no cancellation, and the retry paths in
        /// MakeRequest call it.
        /// </summary>
        private async Task<T> MakeRequest<T>(HttpRequestMessage req, AppMngr appMngr,  bool refreshToken)
        {
            return await MakeRequest<T>(req, appMngr, default(CancellationToken), DefaultTimeout, refreshToken);
        }

        /// <summary>
        /// Sends the request once, and on success deserializes the body. On failure it may resend
        /// once after a token refresh, or after a sign-in prompted through loginRequired, each time
        /// with a cloned message and refreshToken set to false.
        /// </summary>
        private async Task<T> MakeRequest<T>(HttpRequestMessage req, AppMngr appMngr, CancellationToken cancellationToken, int timeout, bool refreshToken)
        {
            try
            {
                if (req.RequestUri == null)
                {
                    // Because this is a 401 HttpException, a missing URL also goes through the
                    // sign-in path in the catch below, and that path checks RequestUri again
                    // before it retries.
                    throw new HttpException((int)HttpStatusCode.Unauthorized, "Unauthorized URL set to null. Is this URL populated by the ServiceSettings reliant on the Service Locator?");
                }

                // timeoutCts cancels after timeout milliseconds, and the linked source cancels
                // when either the timer or the caller's token fires; both are disposed when the
                // block ends.
                using (var timeoutCts = new CancellationTokenSource(timeout))
                using (var combinedCts = CancellationTokenSource.CreateLinkedTokenSource(timeoutCts.Token, cancellationToken))
                {
                    if (appMngr != null)
                    {
                        // The header is set again on every attempt, so a cloned retry carries
                        // whatever GetAccessToken returns at that moment. With a null appMngr, no
                        // Authorization header is sent.
                        req.Headers.Authorization = new AuthenticationHeaderValue("Bearer", appMngr.GetAccessToken());
                    }
                    // Per https://code.msdn.microsoft.com/windowsdesktop/HttpWebResponse-not-only-33d587a2/view/SourceCode#content
                    // Active issues in the .NET Github repo, for example https://github.com/dotnet/corefx/issues/39339 further confirm that HttpCompletionOption.ResponseContentRead
                    // causes problems when deserializing responses. Other suggestions in the Github thread were to let the serializer read the response during deserialization,  
                    // hence the default to HttpCompletionOption.ResponseHeadersRead
                    // Because of this, the default HttpCompletionOption is neither explicitly passed nor set to ResponseContentRead here. This seems to fix all issues
                    // with the HttpService. If SendAsync is limited to returning type HttpResponseMessage for this use, remote desktops will still have issues with deserialization, so
                    // we still explicitly read the content as a string in HandleResponse, and still call DeserializeJSON inside HandleResponse
                    byte[] sentBody = req.Content == null ? null : await req.Content.ReadAsByteArrayAsync();
                    // The content headers, such as Content-Type, are copied into a list, because a
                    // ByteArrayContent rebuilt from the bytes starts with no headers.
                    var sentHeaders = req.Content == null ? null : new List<KeyValuePair<string, IEnumerable<string>>>(req.Content.Headers);
                    HttpResponseMessage response = await SendAsync(req, combinedCts.Token);
                    // Only 2xx codes are parsed here; every other status code goes on to the retry
                    // logic or to an HttpException.
                    if (response.IsSuccessStatusCode)
                    {
                        return await HandleResponse<T>(response);
                    }
                    // The client may have disposed the sent content, so a retry of this request,
                    // after a refresh or after the sign-in below, sends a copy of its bytes.
                    if (sentBody != null)
                    {
                        req.Content = new ByteArrayContent(sentBody);
                        foreach (var header in sentHeaders)
                        {
                            req.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                        }
                    }
                    // The refresh happens only once, because the retry passes refreshToken false.
                    // For example, if the first reply is a 401 and the retry gets a 403, the 403
                    // becomes an HttpException that reaches the caller.
                    if (refreshToken && (response.StatusCode == HttpStatusCode.Forbidden || response.StatusCode == HttpStatusCode.Unauthorized))
                    {
                        try
                        {
                            await RefreshToken.GetAccessToken(appMngr);
                            // A clone is sent because HttpClient refuses to send the same
                            // HttpRequestMessage twice.
                            HttpRequestMessage requestMessage = await req.CloneAsync();
                            return await MakeRequest<T>(requestMessage, appMngr,  false);
                        }
                        catch (Exception )
                        {
                            throw;
                        }
                    }
                    // This covers a 401 or 403 without refreshToken and any other non-success
                    // code; only a 401 here can trigger the sign-in path.
                    throw new HttpException((int)response.StatusCode, response.ReasonPhrase);
                }
            }

            catch (Exception ex)
            {
                // The sign-in flow runs only for a 401 HttpException with a subscribed handler; a
                // 403, a timeout or any other exception goes straight to the rethrow below.
                if (ex is HttpException httpException && httpException.GetHttpCode() == 401 && loginRequired != null)
                {
                    // The user is logged out before the handler is asked to sign in again.
                    await Logout.UserLogout(appMngr);
                    LoginRequiredResult result = await loginRequired?.Invoke();
                    // A result other than Cancelled or Success leaves the switch and falls through
                    // to the rethrow below.
                    switch (result)
                    {
                        case LoginRequiredResult.Cancelled:
                            throw new LoginCancelledException();
                        case LoginRequiredResult.Success:
                            // A null RequestUri means the original 401 came from the missing URL,
                            // not from the server, so the request can't be resent.
                            if (req.RequestUri == null)
                            {
                                throw new HttpServiceRetryException("Login Success: Retry Login");
                            }
                            // The retry passes refreshToken false, so no further token refresh is
                            // tried.
                            HttpRequestMessage requestMessage = await req.CloneAsync();
                            return await MakeRequest<T>(requestMessage, appMngr, false);
                    }
                }
                //Rethrowing the WebException with ExceptionDispatchInfo preserves the StackTrace of the original exception, which would otherwise be lost by just
                //rethrowing the WebException using the throw keyword
                var innerWebException = ex.InnerException as WebException;
                if (innerWebException != null)
                {
                    ExceptionDispatchInfo.Capture(innerWebException).Throw();
                }
                // Exceptions with no inner WebException, such as an HttpException, a
                // LoginCancelledException or a timeout cancellation, are rethrown unchanged.
                throw;
            }
        }
        /// <summary>
        /// The whole body is read into a string before parsing, so the deserializer never reads
        /// from the network stream.
        /// </summary>
        private async Task<T> HandleResponse<T>(HttpResponseMessage response)
        {
            string result = await response.Content.ReadAsStringAsync();
            return DeserializeJSON<T>(result);
        }

        private TResult DeserializeJSON<TResult>(string jsonString)
        {
            // An empty body returns default(TResult), which is null for reference types, instead
            // of letting the serializer fail on empty input.
            if (jsonString.Length == 0)
            {
               return default(TResult);
            }
            // Dates are expected as ISO-style text in this pattern, not in the serializer's
            // default "/Date(...)/" form.
            DataContractJsonSerializerSettings sett = new DataContractJsonSerializerSettings()
            {
                DateTimeFormat = new System.Runtime.Serialization.DateTimeFormat("yyyy-MM-dd'T'HH:mm:ss.FFF")
            };

            var jsonSerializer = new DataContractJsonSerializer(typeof(TResult), sett);
            // The string is turned back into UTF-8 bytes because DataContractJsonSerializer reads
            // from a stream.
            var jsonStream = new MemoryStream(Encoding.UTF8.GetBytes(jsonString));
           return (TResult)jsonSerializer.ReadObject(jsonStream);
        }
    }
}
