using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using RestSharp;
using RestSharp.Deserializers;
using RestSharp.Serializers;
using UnityEngine;

namespace OnlineServices
{
    /// <summary>
    /// Sends the game's web-service calls as WWW requests and hands each reply to its callback as
    /// (success, text): the reply body, or on failure the service's error body, else the transport
    /// error. Requests are polled once a frame by the game manager (Update), so callbacks run on the
    /// frame loop. A request that has not finished within its timeout fails; a cancelled one gets no
    /// callback. Parameters travel as XML (one element per public field, the root named by the class's
    /// SerializeAs attribute or else the class name), and replies are converted from XML the same way.
    /// </summary>
    public static class ServiceCaller
    {
        private const int c_defaultTimeoutInSeconds = 15;

        private static readonly List<RequestWrapper> s_pending = new List<RequestWrapper>();
        private static readonly Dictionary<RequestWrapper, float> s_deadlines = new Dictionary<RequestWrapper, float>();
        private static readonly Dictionary<Type, System.Xml.Serialization.XmlSerializer> s_serializers = new Dictionary<Type, System.Xml.Serialization.XmlSerializer>();

        /// <summary>
        /// POSTs the parameters to the method of the service. The returned wrapper cancels the
        /// request locally.
        /// </summary>
        public static RequestWrapper CallServiceMethod(ServiceType service, string method, object parameters, Action<bool, string> callback, int timeoutInSeconds)
        {
            RequestWrapper request = new RequestWrapper(ServiceURLs.GetURL(service) + method, null, parameters, Method.POST, timeoutInSeconds, callback);
            Send(request, Encoding.UTF8.GetBytes(Serialize(parameters)), "application/xml");
            return request;
        }

        /// <summary>
        /// GETs a path (a file or a method with its query) of the service.
        /// </summary>
        public static void CallServiceMethodUsingGet(ServiceType service, string path, Action<bool, string> callback)
        {
            Send(new RequestWrapper(ServiceURLs.GetURL(service) + path, null, null, Method.GET, c_defaultTimeoutInSeconds, callback), null, null);
        }

        /// <summary>
        /// GETs a file from the content server; the callback gets its text.
        /// </summary>
        public static void GetCDNFile(string fileName, Action<bool, string> callback)
        {
            CallServiceMethodUsingGet(ServiceType.CDN, fileName, callback);
        }

        /// <summary>
        /// Sends an EgoNet-encoded body to the EgoNet method (the last part of the address).
        /// </summary>
        public static void CallEgonetServiceMethod(string egonetMethod, byte[] body, Action<bool, string> callback, PostMethod method, int timeoutInSeconds)
        {
            Method restMethod = (Method)Enum.Parse(typeof(Method), method.ToString());
            RequestWrapper request = new RequestWrapper(ServiceURLs.GetURL(ServiceType.Egonet) + egonetMethod, egonetMethod, body, restMethod, timeoutInSeconds, callback);
            Send(request, body, "application/octet-stream");
        }

        /// <summary>
        /// The reply as T, read from XML by RestSharp's .NET XML deserializer. Null (default) when the
        /// text is empty or is not the XML of a T.
        /// </summary>
        public static T ConvertResponse<T>(string response)
        {
            DummyRestResponse restResponse = new DummyRestResponse();
            restResponse.Content = response;
            restResponse.StatusCode = System.Net.HttpStatusCode.OK;
            restResponse.ResponseStatus = ResponseStatus.Completed;
            try
            {
                return new DotNetXmlDeserializer().Deserialize<T>(restResponse);
            }
            catch (InvalidOperationException e)
            {
                Debug.Log("ServiceCaller: the reply is not a " + typeof(T).Name + ": " + (e.InnerException != null ? e.InnerException.Message : e.Message));
                return default(T);
            }
        }

        /// <summary>
        /// Delivers the replies of the finished requests and fails those past their timeout; called
        /// once a frame.
        /// </summary>
        public static void Update()
        {
            float now = Time.realtimeSinceStartup;
            foreach (RequestWrapper request in s_pending.ToArray())
            {
                if (request.Cancelled)
                {
                    Forget(request);
                }
                else if (request.WWWRequest.isDone)
                {
                    WWW www = request.WWWRequest;
                    Forget(request);
                    bool success = www.error == null;
                    string response = success || !string.IsNullOrEmpty(www.text) ? www.text : www.error;
                    request.CleanUp();
                    request.Callback(success, response);
                }
                else if (now >= s_deadlines[request])
                {
                    Forget(request);
                    request.CleanUp();
                    request.Callback(false, "Timed out after " + request.TimeoutInSeconds + " s: " + request.URL);
                }
            }
        }

        private static void Send(RequestWrapper request, byte[] body, string contentType)
        {
            if (request.Method == Method.GET)
            {
                request.WWWRequest = new WWW(request.URL);
            }
            else
            {
                Dictionary<string, string> headers = new Dictionary<string, string>();
                headers["Content-Type"] = contentType;
                request.WWWRequest = new WWW(request.URL, body, headers);
            }
            s_pending.Add(request);
            s_deadlines[request] = Time.realtimeSinceStartup + request.TimeoutInSeconds;
        }

        private static void Forget(RequestWrapper request)
        {
            s_pending.Remove(request);
            s_deadlines.Remove(request);
        }

        /// <summary>
        /// The parameters as XML without declaration or namespaces; empty for none.
        /// </summary>
        private static string Serialize(object parameters)
        {
            if (parameters == null)
            {
                return "";
            }
            System.Xml.Serialization.XmlSerializer serializer = GetSerializer(parameters.GetType());
            System.Xml.Serialization.XmlSerializerNamespaces namespaces = new System.Xml.Serialization.XmlSerializerNamespaces();
            namespaces.Add("", "");
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.OmitXmlDeclaration = true;
            StringWriter text = new StringWriter();
            using (XmlWriter writer = XmlWriter.Create(text, settings))
            {
                serializer.Serialize(writer, parameters, namespaces);
            }
            return text.ToString();
        }

        private static System.Xml.Serialization.XmlSerializer GetSerializer(Type type)
        {
            System.Xml.Serialization.XmlSerializer serializer;
            if (!s_serializers.TryGetValue(type, out serializer))
            {
                SerializeAsAttribute serializeAs = (SerializeAsAttribute)Attribute.GetCustomAttribute(type, typeof(SerializeAsAttribute));
                string rootName = serializeAs != null && !string.IsNullOrEmpty(serializeAs.Name) ? serializeAs.Name : type.Name;
                serializer = new System.Xml.Serialization.XmlSerializer(type, new System.Xml.Serialization.XmlRootAttribute(rootName));
                s_serializers[type] = serializer;
            }
            return serializer;
        }
    }
}
