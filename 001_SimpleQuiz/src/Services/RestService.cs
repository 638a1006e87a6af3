/*
 * Sends HTTP requests to the configured API root. GetUrl builds addresses under the root, CreaForm
 * makes a request object holding the current student's credentials, and WaitForHttpClient performs
 * the call. The constructor replaces Json.NET's global default settings, so every JsonConvert call
 * in the app uses its date format from then on. A call waits on the shared busy flag while another
 * is in progress, and each call uses a new HttpClient carrying the API key header.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using SimpleQuiz.Response;
using SimpleQuiz.Request;

namespace SimpleQuiz.Services
{
    public class RestService
    {
        private const string API_KEY = "YOUR_API_KEY";
        // SIMPLEQUIZ_API_ROOT, when set, points the app at another server (e.g. http://127.0.0.1:5080/mobile/ws/).
        private static string API_ROOT => Environment.GetEnvironmentVariable("SIMPLEQUIZ_API_ROOT") ?? @"https://www.school-api.example/mobile/ws/";
        /// <summary>
        /// Caps buffered response bodies at 100,000,000 bytes.
        /// </summary>
        private const long MAX_BUFFER = 100000000;

        public RestService()
        {
            // set default json settings, with a fixed date format:
            JsonConvert.DefaultSettings = () => new JsonSerializerSettings
            {
                Formatting = Formatting.None,
                DateFormatHandling = DateFormatHandling.IsoDateFormat,
                DateFormatString = "yyyy-MM-dd HH:mm:ss"
            };
        }

        private HttpClient GetClient()
        {
            HttpClient client = new HttpClient();
            client.MaxResponseContentBufferSize = MAX_BUFFER;
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            client.DefaultRequestHeaders.Add("API_KEY", API_KEY);
            return client;
        }

        /// <summary>
        /// Set while a call is in flight; WaitForHttpClient polls it every 10 ms before starting.
        /// </summary>
        bool busy = false;

        public enum HttpActionType
        {
            HttpGet,
            HttpPut,
            HttpPost,
            HttpDelete
        }

        /// <param name="method">HTTP Method</param>
        /// <param name="uri">URI</param>
        public async Task<HttpResponseMessage> WaitForHttpClient(HttpActionType method, Uri uri, HttpContent requestParams)
        {
            while (busy)
                await Task.Delay(10);
            busy = true;
            // Unused is a placeholder status, replaced whenever method is one of the four enum
            // values.
            HttpResponseMessage response = new HttpResponseMessage(System.Net.HttpStatusCode.Unused);
            using (HttpClient client = GetClient())
            {
                // At most three attempts run, with tries taking the values 1, 2 and 3. Each failed
                // attempt adds one second of delay, including the last.
                int tries = 1;
                while (tries < 4)
                {
                    bool error = false;
                    bool notResponseStreamRead = false;
                    try
                    {
                        switch (method)
                        {
                            case HttpActionType.HttpGet:
                                response = await client.GetAsync(uri);
                                break;
                            case HttpActionType.HttpPut:
                                response = await client.PutAsync(uri, requestParams);
                                break;
                            case HttpActionType.HttpPost:
                                response = await client.PostAsync(uri, requestParams);
                                break;
                            case HttpActionType.HttpDelete:
                                response = await client.DeleteAsync(uri);
                                break;
                        }
                    }
                    catch (Exception e)
                    {
                        error = true;
                        var msg = e.InnerException != null ? e.InnerException.Message : e.Message;
                        // Only errors whose message mentions ReceiveFailure are retried; any other
                        // exception ends the loop at once.
                        notResponseStreamRead = !msg.Contains("ReceiveFailure");
                        // A failed attempt yields a NoContent response, which is returned if no
                        // later attempt succeeds.
                        response = new HttpResponseMessage(System.Net.HttpStatusCode.NoContent);
                    }
                    if (!error || notResponseStreamRead)
                        break;
                    else
                    {
                        tries++;
                        await Task.Delay(1000);
                    }
                }
            }
            // Cleared only after the client is disposed, which lets the next waiting call proceed.
            busy = false;
            return response;
        }

        public Uri GetUrl(string relativeUrl)
        {
            // Path.Combine joins the root and relativeUrl; a relativeUrl that starts with a
            // separator is rooted and replaces the root.
            return new Uri(Path.Combine(API_ROOT, relativeUrl));
        }

        public T CreaForm<T>() where T:BaseRequest,new()
        {
            // new() runs the BaseRequest constructor, which already sets full_json and the auth
            // fields. The block below sets the auth fields again and needs AppManager.Instance to
            // be non-null.
            T item = new T();
            // legge dati allievo
            if (AppManager.Instance.allievo != null)
            {
                item.auth_uid = AppManager.Instance.allievo.id.ToString();
                item.auth_un = AppManager.Instance.allievo.nick;
                item.auth_sc = AppManager.Instance.allievo.cod_scuola;
            }
            return item;
        }
    }
}
