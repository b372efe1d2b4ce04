// Stand-in for the Unity engine: StackTraceLogType.
namespace UnityEngine
{
    public enum StackTraceLogType
    {
        None,
        ScriptOnly,
    }
}
