/*
 * Data shape for a service status reply, with three nested groups: a message with display and
 * localise flags, whether the server is accessible, and whether Egonet is enabled. The constructor
 * creates all three groups, so a new instance has no null groups and every flag starts false.
 */
using UnityEngine;

namespace OnlineServices
{
    public class OnlineServiceStatus
    {
        public class MessageClass
        {
            public bool display;
            public bool localize;
            public string Value;
        }
        
        public class ServerStatusClass
        {
            public bool accessible;
        }

        public class EgonetClass
        {
            public bool enabled;
        }

        public MessageClass Message;
        public ServerStatusClass ServerStatus;
        public EgonetClass Egonet;

        public OnlineServiceStatus()
        {
            Message = new MessageClass();
            ServerStatus = new ServerStatusClass();
            Egonet = new EgonetClass();
        }
    }
}
