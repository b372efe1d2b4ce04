// Stand-in for the Unity engine: ISerializationCallbackReceiver (Instantiate serialises and deserialises through it).
namespace UnityEngine
{
    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();

        void OnAfterDeserialize();
    }
}
