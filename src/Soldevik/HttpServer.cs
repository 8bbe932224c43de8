/*
 * Runs a one-shot local HTTP listener that takes a single cross-origin POST and hands its body
 * back to the caller. StartListening blocks while it waits first for an OPTIONS request, answered
 * with CORS headers by HandleOptions, and then for the next request, which has to be a POST.
 * HandlePost replies with a fixed success JSON and returns the raw body. Any other order is logged
 * and yields an empty string. After a short pause the listener is always stopped, so each call
 * serves exactly one exchange.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json;

namespace Soldevik
{
    class HttpServer
    {

        // -------------MAIN METHODS TO CONTROL LOCALHOST SERVER --------------------

        HttpListener Listener { get; set; }

        /// <summary>
        /// A single listener per instance. StartListening clears its prefixes each time, so the
        /// instance can be reused with another url.
        /// </summary>
        public HttpServer()
        {
            Listener = new HttpListener();
        }

        /// <summary>
        /// url must be a valid HttpListener prefix ending in '/'. Start sits outside the try, so a
        /// failure to start propagates to the caller.
        /// </summary>
        public string StartListening(string url)
        {
            Globals.LOG_FUNCTION("StartListening");
            Listener.Prefixes.Clear();
            Listener.Prefixes.Add(url);
            Listener.Start();
            string resultString = string.Empty;

            try
            {
                HttpListenerContext optionsContext = Listener.GetContext();
                HttpListenerRequest optionsRequest = optionsContext.Request;
                HttpListenerResponse optionsResponse = optionsContext.Response;
                
              
                // A fresh HttpListenerResponse has StatusCode 200 by default, so this and the POST
                // check pass for a new context.
                if (optionsResponse.StatusCode == 200)
                {
                    if (optionsRequest.HttpMethod == ClientConfig.HTTP_METHOD_OPTIONS)
                    {
                        HandleOptions(optionsRequest, optionsResponse);

                        // The POST has to be the very next request after the OPTIONS; a second
                        // OPTIONS or a GET ends the exchange with an empty result.
                        HttpListenerContext postContext = Listener.GetContext();
                        HttpListenerRequest postRequest = postContext.Request;
                        HttpListenerResponse postResponse = postContext.Response;
                        if (postResponse.StatusCode == 200)
                        {
                            if (postRequest.HttpMethod == ClientConfig.HTTP_METHOD_POST)
                            {
                                resultString = HandlePost(postRequest, postResponse);
                            }
                            else
                            {
                                Serilog.Log.Error("Expected POST, but received " + postRequest.HttpMethod);
                            }
                        }
                        else
                        {
                            Serilog.Log.Error($"POST GetContextAsync returned = {postResponse.StatusCode}");
                        }
                    }
                    else
                    {
                        Serilog.Log.Error("Expected OPTIONS, but received " + optionsRequest.HttpMethod);
                    }
                }
                else
                {
                    Serilog.Log.Error($"OPTIONS GetContextAsync returned = {optionsResponse.StatusCode}");
                }
            }
            catch (HttpListenerException e)
            {
                // Listener errors while waiting or answering are logged at information level, and
                // the caller receives an empty string.
                Serilog.Log.Information(e.ToString());
            }

            // The listener is stopped only after this 400 ms pause, so StartListening returns at
            // least that long after the last reply is closed.
            System.Threading.Thread.Sleep(400);
            StopListening();
            return resultString;
        }

        public void StopListening()
        {
            Globals.LOG_FUNCTION("StopListening");
            // The guard makes a repeated call harmless once the listener has stopped.
            if (Listener.IsListening)
            {
                Listener.Stop();
            }
        }

        /// <summary>
        /// Allows only POST, any request headers, and only the configured origin. Close sends the
        /// reply and ends this request.
        /// </summary>
        public void HandleOptions(HttpListenerRequest request, HttpListenerResponse response)
        {
            Globals.LOG_FUNCTION("HandleOptions");
            response.AddHeader(ClientConfig.ACCESS_CONTROL_ALLOW_ORIGIN, ClientConfig.CORS_ALLOWED_URL);
            response.AddHeader(ClientConfig.ACCESS_CONTROL_ALLOW_METHODS, ClientConfig.HTTP_METHOD_POST);
            response.AddHeader(ClientConfig.ACCESS_CONTROL_ALLOW_HEADERS, "*");
            response.AddHeader(StringConstants.CONTENT_TYPE, ClientConfig.APPLICATION_JSON);
            response.StatusCode = 200;
            response.Close();
        }

        public string HandlePost(HttpListenerRequest request, HttpListenerResponse response)
        {
            Globals.LOG_FUNCTION("HandlePost");
            // Reads the whole body as text with StreamReader's default UTF-8 and returns it
            // unparsed.
            var body = new StreamReader(request.InputStream).ReadToEnd();

            // The reply is the same success object whatever the body contains.
            CallbackResponse<string> safeBodyObject = new CallbackResponse<string>("success");

            string safeBody = JsonSerializer.Serialize(safeBodyObject);
            var buffer = Encoding.UTF8.GetBytes(safeBody);

            response.AddHeader(ClientConfig.ACCESS_CONTROL_ALLOW_ORIGIN, ClientConfig.CORS_ALLOWED_URL);
            response.AddHeader(StringConstants.CONTENT_TYPE, ClientConfig.APPLICATION_JSON);
            // The content length is set before writing so the reply carries an exact length for
            // the buffer that follows.
            response.ContentLength64 = buffer.Length;
            response.OutputStream.Write(buffer, 0, buffer.Length);
            response.StatusCode = 200;
            response.Close();

            return body;
        }
    }
}
