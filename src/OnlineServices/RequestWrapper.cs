/*
 * RequestWrapper holds one service request: URL, optional Egonet method name, parameters, HTTP
 * method, timeout, completion callback and the WWW object once one is attached. Cancel sets the
 * Cancelled flag and then releases the WWW through CleanUp, while CleanUp alone releases it
 * without setting the flag. Because the field is nulled after disposal, repeated calls dispose it
 * only once. DummyRestResponse implements IRestResponse with plain settable properties, so a
 * response object can be built by hand.
 */
using System;
using RestSharp;
using UnityEngine;

namespace OnlineServices
{
    public class RequestWrapper
    {
        public string URL;
        public object Parameters;
        public Method Method;
        public Action<bool, string> Callback;
        public int TimeoutInSeconds;
        /// <summary>
        /// Starts null; CleanUp disposes it and resets it to null, so a later CleanUp does nothing.
        /// </summary>
        public WWW WWWRequest;
        /// <summary>
        /// Only Cancel sets this, and nothing here clears it.
        /// </summary>
        public bool Cancelled;
        public string EgonetMethod;

        public RequestWrapper(string url, string egonetMethod, object parameters, Method method, int timeoutInSeconds, Action<bool, string> callback)
        {
            URL = url;
            Parameters = parameters;
            Method = method;
            Callback = callback;
            TimeoutInSeconds = timeoutInSeconds;
            Cancelled = false;
            WWWRequest = null;
            EgonetMethod = egonetMethod;
        }

        public void Cancel()
        {
            // The flag is set before disposal, so it is already true when the WWW is released.
            Cancelled = true;
            CleanUp();
        }

        public void CleanUp()
        {
            if (WWWRequest != null)
            {
                WWWRequest.Dispose();
                WWWRequest = null;
            }
        }
    }

    /// <summary>
    /// Every member is an auto-property with no logic; unset members keep their type defaults, e.g.
    /// a StatusCode of 0 and a null Content.
    /// </summary>
    public class DummyRestResponse : IRestResponse
    {
        #region IRestResponse implementation

        public string Content { get; set; }

        public string ContentEncoding { get; set; }

        public long ContentLength { get; set; }

        public string ContentType { get; set; }

        public System.Collections.Generic.IList<RestResponseCookie> Cookies { get; set; }

        public Exception ErrorException { get; set; }

        public string ErrorMessage { get; set; }

        public System.Collections.Generic.IList<Parameter> Headers { get; set; }

        public byte[] RawBytes { get; set; }

        public IRestRequest Request { get; set; }

        public ResponseStatus ResponseStatus { get; set; }

        public Uri ResponseUri { get; set; }

        public string Server { get; set; }

        public System.Net.HttpStatusCode StatusCode { get; set; }

        public string StatusDescription { get; set; }

        public bool IsSuccessful { get; set; }

        public Version ProtocolVersion { get; set; }

        #endregion
    }
}
