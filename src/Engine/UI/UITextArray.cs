using System;

namespace Engine.UI
{
    /// <summary>
    /// A fixed array of labels.
    /// </summary>
    [Serializable]
    public class UITextArray : ExtendedArray<UiText>
    {
        public UITextArray(int size) : base(size)
        {
        }
    }
}
