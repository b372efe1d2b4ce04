// Stand-in for the Unity engine: MonoBehaviour and the message calls (Awake, OnEnable, Start, Update, ...).
namespace UnityEngine
{
    /// <summary>
    /// A script component. The engine calls its messages by name, whatever their access.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool m_awoken;
        internal bool m_enableCalled;
        internal bool m_started;

        internal void Wake()
        {
            if (!m_awoken)
            {
                m_awoken = true;
                SendMessageToSelf("Awake");
            }
            if (m_enabled && !m_destroyed && gameObject.activeInHierarchy)
            {
                Enable();
            }
        }

        internal void Enable()
        {
            if (!m_enableCalled)
            {
                m_enableCalled = true;
                SendMessageToSelf("OnEnable");
            }
        }

        internal void Disable()
        {
            if (m_enableCalled)
            {
                m_enableCalled = false;
                SendMessageToSelf("OnDisable");
            }
        }

        internal void SendMessageToSelf(string message)
        {
            Messages.Send(this, message);
        }

        internal void SendMessageToSelf(string message, object argument)
        {
            Messages.Send(this, message, argument);
        }
    }
}
