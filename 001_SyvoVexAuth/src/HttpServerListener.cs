/*
 * Receives browser redirects on a local HttpListener. StartListener waits asynchronously on the
 * login redirect URI and answers each request with a fixed success page. It passes the first code
 * and state it sees to the constructor's callback, and re-arms itself for requests that carry no
 * code. StartLogoutListener instead blocks the caller on one request, answers it with a logout
 * page and stops. Listeners are created once per URL and reused when the same instance starts that
 * URL again.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using SyvoVex.Auth.Auth0External;
using SyvoVex.Services;

namespace SyvoVex.Auth
{
    public class HttpServerListener
    {
        private HttpListener _loginListener;
        private HttpListener _logoutListener;
        private bool _logoutListenerRunning;
        private CodeResponseCallback _loginSuccessCallback;

        /// <summary>
        /// Per instance, keyed by prefix URL, so reuse only happens when the same instance starts
        /// the same URL again.
        /// </summary>
        private Dictionary<string, HttpListener> _listeners = new Dictionary<string, HttpListener>();
        public HttpServerListener(CodeResponseCallback successCallback) 
        {
            _loginSuccessCallback = successCallback;
        }


        public void StartListener(string url, string requestState)
        {
            LoggerService.LogInfo($"Start listener. Number of listeners: { _listeners.Count }, Url: { url }");
            if (_listeners.ContainsKey(url))
            {
                LoggerService.LogInfo("Existing listener");
                _loginListener = _listeners[url];
            }
            else
            {
                _loginListener = new HttpListener();
                _loginListener.Prefixes.Add(url);
                _listeners.Add(url, _loginListener);
                LoggerService.LogInfo($"Add new listener. Number of listeners: { _listeners.Count }, Url: { url }");
            }
            if (!_loginListener.IsListening)
            {
                _loginListener.Start();
                LoggerService.LogInfo("Start new or existing listener.");
            }

            // Returns at once. LoginListenerCallback runs on another thread when a request
            // arrives.
            _loginListener.BeginGetContext(LoginListenerCallback, _loginListener);
           
        }

        private void LoginListenerCallback(IAsyncResult result)
        {
            var listener = (HttpListener)result.AsyncState;
            // Once the listener is stopped, the callback does nothing and no further wait is
            // armed.
            if (listener.IsListening)
            {
                LoggerService.LogInfo("LoginListenerCallback is listening.");
                var context = listener.EndGetContext(result);
                var code = context.Request.QueryString["code"];
                var state = context.Request.QueryString["state"];
                LoggerService.LogInfo($"LoginListenerCallback - Code is empty: {string.IsNullOrEmpty(code)}");
                // Every request gets the success page before its code is checked, even one without
                // a code such as a favicon fetch.
                GenerateResponse(context);

                if (!string.IsNullOrEmpty(code))
                {
                    var getCodeResponse = new Auth0GetCodeResponse()
                    {
                        Code = code,
                        State = state,
                    };
                    _loginSuccessCallback(getCodeResponse);
                }
                else
                {
                    // With no code, waits for the next request on the same listener. After a code
                    // arrives, nothing re-arms the wait.
                    listener.BeginGetContext(LoginListenerCallback, listener);
                }
            }
        }
        public bool StartLogoutListener(string url,string redirectTo)
        {
            // Returns false without waiting while another logout wait is in progress on this
            // instance.
            if (this._logoutListenerRunning)
                return false;


            HttpListener listener;
            if (_logoutListener != null)
            {
                listener = _logoutListener;
            }
            else
            {
                listener = new HttpListener();
                listener.Prefixes.Add(url);
                _logoutListener = listener;
            }

            if (!listener.IsListening)
            {
                listener.Start();
                _logoutListenerRunning = true;
               
            }

            // GetContext blocks the calling thread until one request arrives. That request gets
            // the logout page, and the listener stops, so a later call restarts the same listener.
            var ctx = listener.GetContext();
            GenerateLogoutResponse(ctx);
            listener.Stop();
            _logoutListenerRunning = false;
            return true;
        }

        private void GenerateResponse(HttpListenerContext ctx)
        {
            HttpListenerResponse response = ctx.Response;
            // Construct a response.
            response.StatusCode = (int)HttpStatusCode.OK;
            response.StatusDescription = "Status OK";
            LoggerService.LogInfo($"{nameof(GenerateResponse)}: Listener handler received callback.");
            var responseString = $"Successful Login! You may close the current tab.";
            byte[] buffer = Encoding.UTF8.GetBytes(responseString);

            // Get a response stream and write the response to it.
            response.ContentLength64 = buffer.Length;
            System.IO.Stream output = response.OutputStream;
            output.Write(buffer, 0, buffer.Length);
            response.Close();
            LoggerService.LogInfo($"{nameof(GenerateResponse)}: Response created.");
        }

        private void GenerateLogoutResponse(HttpListenerContext ctx)
        {

            HttpListenerResponse response = ctx.Response;

            response.StatusCode = (int)HttpStatusCode.OK;
            response.StatusDescription = "Status OK";
            LoggerService.LogInfo("Logout listener handler received callback.");

    
            var responseString = $"Successful Logout! You may close the current tab.";
            byte[] buffer = Encoding.UTF8.GetBytes(responseString);

            response.ContentLength64 = buffer.Length;
            System.IO.Stream output = response.OutputStream;
            output.Write(buffer, 0, buffer.Length);
            response.Close();
            LoggerService.LogInfo($"{nameof(GenerateLogoutResponse)}: Response created.");
        }
    }
}
