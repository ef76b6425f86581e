// Stand-in for Unity's WWW: a real HTTP GET of its URL, through the proxy that the ordinary
// environment setting (http_proxy) names; error is null on success.
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
        readonly Task request;

        public string error { get; private set; }

        public WWW(string url)
        {
            request = Get(url);
        }

        async Task Get(string url)
        {
            string proxy = Environment.GetEnvironmentVariable("http_proxy") ?? Environment.GetEnvironmentVariable("HTTP_PROXY");
            var handler = new HttpClientHandler { UseProxy = !string.IsNullOrEmpty(proxy), Proxy = string.IsNullOrEmpty(proxy) ? null : new WebProxy(proxy) };
            using var client = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(10) };
            try
            {
                HttpResponseMessage response = await client.GetAsync(url);
                if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }

        // The host runs frames faster than real time, so the request is awaited at the first check,
        // as if it took one frame.
        public override bool keepWaiting
        {
            get
            {
                request.Wait();
                return false;
            }
        }
    }
}
