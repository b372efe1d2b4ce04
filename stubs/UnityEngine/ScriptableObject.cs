// Stand-in for the Unity engine: ScriptableObject (data assets made in code).
using System;

namespace UnityEngine
{
    /// <summary>
    /// Constructs the type by reflection, then sends it Awake, then OnEnable.
    /// </summary>
    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject instance = (ScriptableObject)Activator.CreateInstance(type, true);
            instance.SendMessageToSelf("Awake");
            instance.SendMessageToSelf("OnEnable");
            return instance;
        }

        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        internal void SendMessageToSelf(string message)
        {
            Messages.Send(this, message);
        }
    }
}
