using System;

namespace Engine.Graphics
{
    /// <summary>
    /// The values of one post-process effect that depend on the quality level.
    /// </summary>
    [Serializable]
    public class PostProcessQualitySetting
    {
    }
}
