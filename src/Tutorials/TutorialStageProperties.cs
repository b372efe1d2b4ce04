using UnityEngine;

namespace Tutorials
{
    /// <summary>
    /// Base of the settings of a tutorial stage; each stage that needs settings has its own kind.
    /// </summary>
    public class TutorialStageProperties : ScriptableObject
    {
    }
}
