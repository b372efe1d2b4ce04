namespace OnlineServices
{
    /// <summary>
    /// The addresses of the web services: every service is a path under the web server on this
    /// machine (the stand-in stubs/OnlineServer), at 127.0.0.1 on Port.
    /// </summary>
    public static class ServiceURLs
    {
        public const int c_defaultPort = 8470;

        private const string c_host = "127.0.0.1";

        /// <summary>
        /// The web server's port; a test sets the port its own server listens on.
        /// </summary>
        public static int Port = c_defaultPort;

        /// <summary>
        /// The base address of the service, ending with '/': a method or file name is appended.
        /// </summary>
        public static string GetURL(ServiceType service)
        {
            return "http://" + c_host + ":" + Port + "/" + service + "/";
        }

        /// <summary>
        /// True when the EgoNet analytics service has an address, that is a valid port is set.
        /// </summary>
        public static bool HaveValidEgonetServer()
        {
            return Port > 0 && Port <= 65535;
        }
    }
}
