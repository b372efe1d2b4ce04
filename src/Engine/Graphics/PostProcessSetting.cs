using System;

namespace Engine.Graphics
{
    /// <summary>
    /// The values of one post-process effect on a camera. Initialise sets up what the values need
    /// built in code.
    /// </summary>
    [Serializable]
    public abstract class PostProcessSetting
    {
        public abstract void Initialise();
    }
}
